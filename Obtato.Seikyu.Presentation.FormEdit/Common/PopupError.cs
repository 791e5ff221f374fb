/*
 * Holds an error type and message as two plain settable properties.
 */
namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    public class PopupError
    {
        public PopupErrorType PopupErrorType { get; set; }

        public string ErrorMessage { get; set; }
    }
}
