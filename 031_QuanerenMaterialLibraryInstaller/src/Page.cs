/*
 * Base class for wizard pages. It holds the page manager used for navigation, a title that raises
 * change notification, and empty activation hooks. Back, Next and Finish are disabled and have no
 * commands unless a subclass overrides them.
 */
using System;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Core;
using Quaneren.MaterialLibrary.Server;

namespace Quaneren.MaterialLibrary.Installer
{
    public abstract class Page : ObservableObject
    {
        #region Fields

        protected readonly IPageManager PageManager;
        private string _title;

        #endregion

        protected Page(IPageManager pageManager)
        {
            // A page cannot exist without a manager, because all navigation goes through it.
            if (pageManager == null)
                throw new NullReferenceException("A required dependency was null.");

            PageManager = pageManager;
        }

        public virtual void Activate() { }

        public virtual void Deactivate() { }

        public virtual string Title
        {
            get { return _title; }
            set { Set(() => Title, ref _title, value); }
        }

        public virtual bool CanBack => false;

        public virtual bool CanNext => false;

        public virtual bool CanFinish => false;

        public virtual RelayCommand BackCommand => null;

        public virtual RelayCommand NextCommand => null;

        public virtual RelayCommand FinishCommand => null;
    }
}
