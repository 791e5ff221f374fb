using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.Presentation.ViewModels
{
    public partial interface ILayoutTemplateCacheCheckService
    {
        /// <summary>キャッシュの状態。</summary>
        LayoutTemplateCacheStatus LayoutTemplateCacheStatus { get; set; }
    }
}
