/*
 * Carries four on/off environment flags that the settings dialog reads from the registry and
 * writes back on save.
 */
using Obtato.Seikyu.PresentationCore.Dialog;

namespace Obtato.Seikyu.Presentation.Setting
{
    public class EnviromentPanelDTO
    {
        public bool IsSettingIME { get; set; }
        public bool IsSettingIMERoman { get; set; }
        public bool IsSettingBackup { get; set; }
        public bool IsSettingDBS { get; set; }
    }
}
