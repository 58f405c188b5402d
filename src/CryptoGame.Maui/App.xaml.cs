/*
 * Sets up the application: it forces the dark theme at startup, then builds the main window
 * hosting AppShell. The window gets a fixed title, a 1370 by 700 starting size that is also its
 * minimum, and a dark green title bar.
 */
using CryptoGame.Maui.Models;

// App.xaml's merged Resources/Styles/Colors.xaml is the compiled dictionary in __XamlGeneratedCode__.
[assembly: Microsoft.Maui.Controls.Xaml.XamlResourceId("CryptoGame.Maui.Resources.Styles.Colors.xaml", "Resources/Styles/Colors.xaml", typeof(__XamlGeneratedCode__.__TypeDC31F661AA12721D))]

namespace CryptoGame.Maui;

public partial class App : Application
{
    public App()
    {
        InitializeComponent();
        // This is set after InitializeComponent so the app stays dark whatever theme the system
        // uses.
        UserAppTheme = AppTheme.Dark;
    }

    protected override Window CreateWindow(IActivationState? activationState)
    {
        var window = new Window(new AppShell())
        {
            Title = "NexusSea",
            Width = 1370,
            Height = 700,
            MinimumWidth = 1370,
            MinimumHeight = 700
        };

        window.TitleBar = new TitleBar
        {
            Title = "NexusSea",
            BackgroundColor = Color.FromArgb("#12342E"),
            ForegroundColor = Colors.White
        };

        return window;
    }
}
