/*
 * Modal page that binds one BlockItem for display; closing it pops the modal and then awaits an
 * optional caller callback.
 */
using CryptoGame.Maui.Models;

namespace CryptoGame.Maui;

public partial class BlockDetailPage : ContentPage
{
    private readonly Func<Task>? _onClose;

    public BlockDetailPage(BlockItem item, Func<Task>? onClose = null)
    {
        InitializeComponent();
        BindingContext = item;
        _onClose = onClose;
    }

    private async void OnCloseClicked(object? sender, System.EventArgs e)
    {
        // The pop finishes before the callback runs, so the callback sees the page beneath on top
        // again.
        await Navigation.PopModalAsync();
        if (_onClose != null)
        {
            await _onClose();
        }
    }
}
