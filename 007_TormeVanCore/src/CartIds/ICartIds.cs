/*
 * Observable cart selection; changing and saving cart IDs run asynchronously, and UpdateCart
 * signals an update.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace TormeVan.Core.CartIds
{
    public interface ICartIds : INotifyPropertyChanged
    {
        event EventHandler<EventArgs> UpdateCart;
        Task ChangeCart(long selectedCart);
        Task SaveCartIds();
    }
}
