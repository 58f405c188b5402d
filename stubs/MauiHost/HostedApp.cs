// Part of the MAUI platform stand-in: starts the app as a platform does.
using CryptoGame.Maui;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Storage;

namespace MauiHost;

public static class HostedApp
{
    /// <summary>
    /// Hands Essentials their services, puts the settings into Preferences, then starts the app on
    /// the loop: MauiProgram.CreateMauiApp(), IApplication.CreateWindow and the window's context.
    /// </summary>
    public static Task<Screen> Start(MainLoop loop, string appData, IEnumerable<(string Key, string Value)> settings)
    {
        appData = Directory.CreateDirectory(appData).FullName;
        Essentials.Install(appData, loop);
        foreach (var (key, value) in settings)
        {
            Preferences.Set(key, value);
        }

        var started = new TaskCompletionSource<Screen>();
        loop.Dispatch(() =>
        {
            var mauiApp = MauiProgram.CreateMauiApp();
            var context = new MauiContext(mauiApp.Services);
            typeof(MauiContext).GetMethod("AddSpecific", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!
                .MakeGenericMethod(typeof(IAnimationManager))
                .Invoke(context, [new AnimationManager(new LoopTicker(loop))]);
            var application = mauiApp.Services.GetRequiredService<IApplication>();
            var window = (Window)application.CreateWindow(new ActivationState(context));
            var handler = new WindowHandlerStandIn();
            handler.SetMauiContext(context);
            window.Handler = handler;
            ((IWindow)window).Created();
            ((IWindow)window).Activated();
            var screen = new Screen(window);
            screen.Refresh();
            started.SetResult(screen);
        });
        return started.Task;
    }

    /// <summary>The window's platform part: no native window, only the MauiContext it carries.</summary>
    private sealed class WindowHandlerStandIn() : ElementHandler<IElement, object>(new PropertyMapper<IElement>())
    {
        protected override object CreatePlatformElement() => new();
    }
}
