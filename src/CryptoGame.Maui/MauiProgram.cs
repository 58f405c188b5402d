using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls.Hosting;
using Microsoft.Maui.Hosting;
#if WINDOWS
using Microsoft.Maui.LifecycleEvents;
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Windows.UI;
#endif

namespace CryptoGame.Maui;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .ConfigureFonts(fonts =>
            {
                fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
            });

#if WINDOWS
        builder.ConfigureLifecycleEvents(events =>
        {
            events.AddWindows(windows =>
            {
                windows.OnWindowCreated(window =>
                {
                    if (window.AppWindow is not { } appWindow)
                    {
                        return;
                    }

                    var titleBar = appWindow.TitleBar;
                    var darkGreen = Color.FromArgb(255, 18, 52, 46);
                    var hoverGreen = Color.FromArgb(255, 29, 89, 78);
                    var pressedDarkGreen = Color.FromArgb(255, 11, 21, 18);
                    var titleText = Color.FromArgb(255, 234, 247, 242);

                    window.Title = "NexusSea";
                    window.SystemBackdrop = null;
                    titleBar.BackgroundColor = darkGreen;
                    titleBar.InactiveBackgroundColor = darkGreen;
                    titleBar.ForegroundColor = titleText;
                    titleBar.InactiveForegroundColor = titleText;
                    titleBar.ButtonBackgroundColor = darkGreen;
                    titleBar.ButtonInactiveBackgroundColor = darkGreen;
                    titleBar.ButtonForegroundColor = titleText;
                    titleBar.ButtonInactiveForegroundColor = titleText;
                    titleBar.ButtonHoverBackgroundColor = hoverGreen;
                    titleBar.ButtonHoverForegroundColor = titleText;
                    titleBar.ButtonPressedBackgroundColor = pressedDarkGreen;
                    titleBar.ButtonPressedForegroundColor = titleText;
                });
            });
        });
#endif

#if DEBUG
		builder.Logging.AddDebug();
#endif

        return builder.Build();
    }
}
