/*
 * Declares a view that also carries a Telerik fluid content control as its thumbnail and a title
 * for it.
 */
using System;
using ALNEVIO.RSProduction.Framework.UI.View;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
namespace ALNEVIO.RSProduction.Framework.UI.View
{
    public interface IViewWithThumbnail : IView
    {
        RadFluidContentControl Thumbnail { get; set; }
        String ThumbnailTitle { get; set; }
    }
}
