namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// しま模様の背景を持つ部品
    /// </summary>
    public interface IBackgroundStripe
    {
        /// <summary>
        /// しま模様
        /// </summary>
        StripeArgsViewModel BackgroundStripe { get; }
    }
}
