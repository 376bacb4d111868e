/*
 * Shows a popup that closes itself after one second. Each Show cancels any pending close and
 * starts a new one-second timer, and Hide cancels the timer, so only the most recent Show can
 * close the panel.
 */
using Cysharp.Threading.Tasks;
using QFramework;

[UI("", UILayer.Popup)]
public class TipPanel : UIBase<TipPanel>
{
    /// <summary>
    /// Cancelling it stops the pending DelayClose.
    /// </summary>
    System.Threading.CancellationTokenSource cancellationTokenSource;
    private void Awake()
    {

    }

    public override void Show()
    {
        base.Show();

        cancellationTokenSource?.Cancel();
        cancellationTokenSource = new System.Threading.CancellationTokenSource();
        DelayClose().Forget();
    }

    public override void Hide()
    {
        base.Hide();

        cancellationTokenSource?.Cancel();
    }

    async UniTask DelayClose()
    {
        // SuppressCancellationThrow returns true on cancellation instead of throwing, so a
        // cancelled timer returns without closing.
        if (await UniTask.Delay(1000, cancellationToken: cancellationTokenSource.Token).SuppressCancellationThrow())
        {
            return;
        }
        Close();

    }
}
