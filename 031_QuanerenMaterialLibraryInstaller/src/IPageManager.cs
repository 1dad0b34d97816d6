/*
 * Navigation contract the wizard pages use: move between pages by type, read the shared page
 * instances and page history, and ask for the window to close.
 */
using System;
using System.Collections.ObjectModel;
using Quaneren.MaterialLibrary.Installer.Pages;

namespace Quaneren.MaterialLibrary.Installer
{
    public interface IPageManager 
    {
        void RequestClosing();

        void GoToPage<T>();
        void GoToPage(Type type);
        Type CurrentPageType { get; }
        void GoToLastPage();
        ReadOnlyDictionary<Type, Page> Pages { get; }
        Type LastPage { get; }
        Type StartPage { get; }
        void Cleanup();
    }
}
