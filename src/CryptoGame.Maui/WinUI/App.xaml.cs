using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;

namespace CryptoGame.Maui.WinUI;

using WinRT;

/// <summary>
/// Provides application-specific behavior to supplement the default Application class.
/// </summary>
public partial class App : MauiWinUIApplication
{
	/// <summary>
	/// Initializes the singleton application object.  This is the first line of
	/// authored code executed, and as such is the logical equivalent of main() or
	/// WinMain().
	/// </summary>
	public App()
	{
        this.InitializeComponent();
    }

    /// <summary>
    /// Windows start-up goes through the shared MauiProgram, so services and pages are set up in
    /// one place.
    /// </summary>
    protected override Microsoft.Maui.Hosting.MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
