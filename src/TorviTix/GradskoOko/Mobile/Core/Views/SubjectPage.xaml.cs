/*
 * Relays the chat view's measure-invalidated event to the page's view model.
 */
using TorviTix.GradskoOko.Mobile.Core.Views.Base;
using TorviTix.GradskoOko.Mobile.Core.ViewModels;
using System;

namespace TorviTix.GradskoOko.Mobile.Core.Views;

public partial class SubjectPage : BaseContentPage
{
    private readonly SubjectPageViewModel _viewModel;

    public SubjectPage()
    {
        InitializeComponent();
        // The "as" cast leaves the field null for any other binding context type.
        _viewModel = BindingContext as SubjectPageViewModel;
    }

    private void ChatView_MeasureInvalidated(object sender, EventArgs e)
    {
        // Skipped when no view model was found.
        _viewModel?.PublishCommentsReloadedEvent();
    }
}
