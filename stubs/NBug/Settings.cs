// Stand-in for NBug's Settings.Resources: the texts of the error dialog. The plain dialog of this
// stand-in shows the title and the message; the other texts are kept for a fuller dialog.
namespace NBug
{
    public static class Settings
    {
        public static class Resources
        {
            public static string UI_Dialog_Full_Exception_Tab { get; set; }
            public static string UI_Dialog_Full_General_Tab { get; set; }
            public static string UI_Dialog_Full_How_to_Reproduce_the_Error_Notification { get; set; }
            public static string UI_Dialog_Full_Message { get; set; }
            public static string UI_Dialog_Full_Quit_Button { get; set; }
            public static string UI_Dialog_Full_Report_Contents_Tab { get; set; }
            public static string UI_Dialog_Full_Send_and_Quit_Button { get; set; }
            public static string UI_Dialog_Full_Title { get; set; }
        }
    }
}
