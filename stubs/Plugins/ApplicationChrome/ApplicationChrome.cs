// Stand-in for ApplicationChrome (Android status-bar/navigation-bar utility): remembers the requested bar states and reports the status bar's height.
public static class ApplicationChrome
{
    public enum States { Unknown, Visible, VisibleOverContent, TranslucentOverContent, Hidden }

    // Android's status_bar_height (24dp) at the 1080x1920 screen's xxhdpi density (3x), whether shown or not.
    const int StatusBarPixels = 72;

    public static States statusBarState { get; set; } = States.Visible;
    public static States navigationBarState { get; set; } = States.Visible;

    public static int statusBarHeight() => StatusBarPixels;
}
