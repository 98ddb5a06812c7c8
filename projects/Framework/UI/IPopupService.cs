using System;

namespace ALNEVIO.RSProduction.Framework.UI
{
    /// <summary>
    /// The popup a view model is shown in: its window, closing it, and what runs after it closes.
    /// </summary>
    public interface IPopupService
    {
        object Window { get; }
        Action AfterCloseWindow { get; set; }
        void CloseWindow();
    }
}
