/*
 * Shell root hosted by the main window, with its layout defined in XAML.
 */
namespace CryptoGame.Maui;

public partial class AppShell : Shell
{
    public AppShell()
    {
        InitializeComponent();
    }
}
