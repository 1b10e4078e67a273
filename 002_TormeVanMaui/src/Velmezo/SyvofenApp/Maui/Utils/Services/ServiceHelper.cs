/*
 * Resolves services from the running MAUI application's provider, read again on each call;
 * GetService returns null when T is unregistered.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace Velmezo.SyvofenApp.Maui.Utils.Services;

public static class ServiceHelper
{
    public static T GetService<T>()
        => Current.GetService<T>();

    public static IServiceProvider Current =>
        Microsoft.Maui.IPlatformApplication.Current.Services;
}
