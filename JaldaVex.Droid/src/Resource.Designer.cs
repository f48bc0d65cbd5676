#pragma warning disable 1591

namespace JaldaVex.Droid {
    
    
    public partial class Resource {
        public partial class Drawable {
            
            // aapt resource value: 0x7f020000
            public const int android_icon = 2130837504;
            static Drawable() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Drawable() {
            }
        }
        
        public partial class Layout {
            
            // aapt resource value: 0x7f030000
            public const int Tabbar = 2130903040;
            
            // aapt resource value: 0x7f030001
            public const int Toolbar = 2130903041;
            static Layout() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Layout() {
            }
        }
        
        public partial class String {
            
            // aapt resource value: 0x7f050000
            public const int NotificationServiceStopAction = 2131034112;
            static String() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private String() {
            }
        }
        
        public partial class Style {
            
            // aapt resource value: 0x7f060000
            public const int MainTheme = 2131099648;
            static Style() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }
        }
        
        public class Xml {
            
            // aapt resource value: 0x7f070000
            public const int file_paths = 2131165184;
            static Xml() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Xml() {
            }
        }
    }
}
#pragma warning restore 1591
