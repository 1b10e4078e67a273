/*
 * Stores a path and names it by the text after its last '/': "data/logs" gives "logs", while
 * "data/logs/" gives an empty name.
 */
using System.Linq;

namespace TormeVan.Core.DataModels
{
    public class DirectoryInformation
    {
        public string Path { get; private set; }
        public string Name { get; private set; }

        public DirectoryInformation(string _path)
        {
            Path = _path;
            var strings = _path.Split('/');
            Name = strings.Last();
        }
    }
}
