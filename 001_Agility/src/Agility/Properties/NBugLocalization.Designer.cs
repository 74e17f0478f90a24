namespace Agility.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class NBugLocalization {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal NBugLocalization() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Agility.Properties.NBugLocalization", typeof(NBugLocalization).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string UI_Dialog_Full_Exception_Tab {
            get {
                return ResourceManager.GetString("UI_Dialog_Full_Exception_Tab", resourceCulture);
            }
        }
        
        internal static string UI_Dialog_Full_General_Tab {
            get {
                return ResourceManager.GetString("UI_Dialog_Full_General_Tab", resourceCulture);
            }
        }
        
        internal static string UI_Dialog_Full_How_to_Reproduce_the_Error_Notification {
            get {
                return ResourceManager.GetString("UI_Dialog_Full_How_to_Reproduce_the_Error_Notification", resourceCulture);
            }
        }
        
        internal static string UI_Dialog_Full_Message {
            get {
                return ResourceManager.GetString("UI_Dialog_Full_Message", resourceCulture);
            }
        }
        
        internal static string UI_Dialog_Full_Quit_Button {
            get {
                return ResourceManager.GetString("UI_Dialog_Full_Quit_Button", resourceCulture);
            }
        }
        
        internal static string UI_Dialog_Full_Report_Contents_Tab {
            get {
                return ResourceManager.GetString("UI_Dialog_Full_Report_Contents_Tab", resourceCulture);
            }
        }
        
        internal static string UI_Dialog_Full_Send_and_Quit_Button {
            get {
                return ResourceManager.GetString("UI_Dialog_Full_Send_and_Quit_Button", resourceCulture);
            }
        }
        
        internal static string UI_Dialog_Full_Title {
            get {
                return ResourceManager.GetString("UI_Dialog_Full_Title", resourceCulture);
            }
        }
    }
}
