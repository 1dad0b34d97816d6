namespace Plugin.Slicer.Help {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Quaneren Developer Lab", "1.0")]
    public static class Tips {
        private static System.Windows.ComponentResourceKey _lock;
        private static System.Windows.ComponentResourceKey _unlock;
        private static System.Windows.ComponentResourceKey _cancel;
        private static System.Windows.ComponentResourceKey _slice;
        private static System.Windows.ComponentResourceKey _fromCenter;
        private static System.Windows.ComponentResourceKey _fromCenterPanel;
        private static System.Windows.ComponentResourceKey _fromLeft;
        private static System.Windows.ComponentResourceKey _fromBottom;
        private static System.Windows.ComponentResourceKey _fromCenterHorizontal;
        private static System.Windows.ComponentResourceKey _fromCenterPanelHorizontal;
        private static System.Windows.ComponentResourceKey _zoomIn;
        private static System.Windows.ComponentResourceKey _zoomOut;
        private static System.Windows.ComponentResourceKey _zoomToFit;
        private static System.Windows.ComponentResourceKey _resetLayout;

        public static System.Windows.ResourceKey Lock
        {
            get {
                return _lock ?? (_lock = new System.Windows.ComponentResourceKey(typeof(Tips), "Lock"));
            }
        }

        public static System.Windows.ResourceKey Unlock
        {
            get {
                return _unlock ?? (_unlock = new System.Windows.ComponentResourceKey(typeof(Tips), "Unlock"));
            }
        }

        public static System.Windows.ResourceKey Cancel
        {
            get {
                return _cancel ?? (_cancel = new System.Windows.ComponentResourceKey(typeof(Tips), "Cancel"));
            }
        }

        public static System.Windows.ResourceKey Slice
        {
            get {
                return _slice ?? (_slice = new System.Windows.ComponentResourceKey(typeof(Tips), "Slice"));
            }
        }

        public static System.Windows.ResourceKey FromCenter
        {
            get {
                return _fromCenter ?? (_fromCenter = new System.Windows.ComponentResourceKey(typeof(Tips), "FromCenter"));
            }
        }

        public static System.Windows.ResourceKey FromCenterPanel
        {
            get {
                return _fromCenterPanel ?? (_fromCenterPanel = new System.Windows.ComponentResourceKey(typeof(Tips), "FromCenterPanel"));
            }
        }

        public static System.Windows.ResourceKey FromLeft
        {
            get {
                return _fromLeft ?? (_fromLeft = new System.Windows.ComponentResourceKey(typeof(Tips), "FromLeft"));
            }
        }

        public static System.Windows.ResourceKey FromBottom
        {
            get {
                return _fromBottom ?? (_fromBottom = new System.Windows.ComponentResourceKey(typeof(Tips), "FromBottom"));
            }
        }

        public static System.Windows.ResourceKey FromCenterHorizontal
        {
            get {
                return _fromCenterHorizontal ?? (_fromCenterHorizontal = new System.Windows.ComponentResourceKey(typeof(Tips), "FromCenterHorizontal"));
            }
        }

        public static System.Windows.ResourceKey FromCenterPanelHorizontal
        {
            get {
                return _fromCenterPanelHorizontal ?? (_fromCenterPanelHorizontal = new System.Windows.ComponentResourceKey(typeof(Tips), "FromCenterPanelHorizontal"));
            }
        }

        public static System.Windows.ResourceKey ZoomIn
        {
            get {
                return _zoomIn ?? (_zoomIn = new System.Windows.ComponentResourceKey(typeof(Tips), "ZoomIn"));
            }
        }

        public static System.Windows.ResourceKey ZoomOut
        {
            get {
                return _zoomOut ?? (_zoomOut = new System.Windows.ComponentResourceKey(typeof(Tips), "ZoomOut"));
            }
        }

        public static System.Windows.ResourceKey ZoomToFit
        {
            get {
                return _zoomToFit ?? (_zoomToFit = new System.Windows.ComponentResourceKey(typeof(Tips), "ZoomToFit"));
            }
        }

        public static System.Windows.ResourceKey ResetLayout
        {
            get {
                return _resetLayout ?? (_resetLayout = new System.Windows.ComponentResourceKey(typeof(Tips), "ResetLayout"));
            }
        }
    }
}
