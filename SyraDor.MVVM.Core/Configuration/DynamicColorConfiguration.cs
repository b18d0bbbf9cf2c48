/*
 * Holds app-wide theme colors as static state. Assigning the primary, accent or background color
 * calls UpdateLayout only once EventEnable is true, so assignments made before enabling raise no
 * callback. Changing a channel on the current instance, rather than assigning a new one, never
 * triggers it.
 */
using SyraDor.MVVM.Core.Models.DinamicClasses;
using System;

namespace SyraDor.MVVM.Core.Configuration
{
    public static class DynamicColorConfiguration
    {
        public static Action UpdateLayout = null;
        public static bool EventEnable = false;
        private static ColorModel _primaryColor = new ColorModel(125, 30, 30, 255);
        public static ColorModel PrimaryColor { get => _primaryColor; set { _primaryColor = value; if (EventEnable) { UpdateLayout?.Invoke(); } } }
        private static ColorModel _accentColor = new ColorModel(168, 168, 168, 255);
        public static ColorModel AccentColor { get => _accentColor; set { _accentColor = value; if (EventEnable) { UpdateLayout?.Invoke(); } } }
        /// <summary>
        /// This is derived on every read, so it returns a new instance each time.
        /// TonalityChange(-2) lowers luminance by 24 points, turning the default (125,30,30) into
        /// (25,6,6).
        /// </summary>
        public static ColorModel PrimaryDarkColor { get { return PrimaryColor.TonalityChange(-2); } }
        private static ColorModel _backGroundColor = new ColorModel(125, 30, 30, 255);
        public static ColorModel BackGroundColor { get => _backGroundColor; set { _backGroundColor = value; if (EventEnable) { UpdateLayout?.Invoke(); } } }
    }
}
