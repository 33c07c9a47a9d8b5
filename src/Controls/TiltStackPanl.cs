/*
 * StackPanel subclass that registers its own type with TiltEffect so its instances take part in
 * the tilt effect.
 */
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Windows;

namespace ImageViewer.Controls
{
    public class TiltStackPanl : StackPanel
    {
        public TiltStackPanl()
        {
            TiltEffect.TiltableItems.Add(typeof(ImageViewer.Controls.TiltStackPanl));
        }
    }
}
