/*
 * Represents an RGBA color that also keeps hue, saturation and luminance, so callers can shift a
 * tone and get RGB back. RGB is the stored value and the only part serialized. Writing Red, Green
 * or Blue recomputes all three HSL values. Writing Luminance, Saturation or Hue instead updates
 * the cached HSL and regenerates RGB from it. Helpers copy the color, derive a darker tone, pick a
 * black or white contrast color, and parse or emit hexadecimal text.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using System;
using System.Text.RegularExpressions;

namespace SyraDor.MVVM.Core.Models.DinamicClasses
{
    public class ColorModel : BaseMVVMModel
    {
        /// <summary>
        /// Alpha starts at full opacity and never feeds into HSL.
        /// </summary>
        private int _alpha = 255;
        private int _red;
        private int _green;
        private int _blue;
        /// <summary>
        /// These are HSL caches: luminance and saturation are percentages from 0 to 100, and hue is
        /// in degrees. Null means not yet computed, and the gray case keeps an existing saturation
        /// or hue instead of overwriting it.
        /// </summary>
        private int? _luminance;
        private int? _saturation;
        private int? _hue;
        /// <summary>
        /// Only the four channels are serialized, under keys r, g, b and a. On deserialization each
        /// channel setter rebuilds HSL.
        /// </summary>
        [JsonProperty("r")]
        public int Red { get => _red; set { SetProperty(ref _red, value); SetHSL(); } }
        [JsonProperty("g")]
        public int Green { get => _green; set { SetProperty(ref _green, value); SetHSL(); } }
        [JsonProperty("b")]
        public int Blue { get => _blue; set { SetProperty(ref _blue, value); SetHSL(); } }
        [JsonProperty("a")]
        public int Alpha { get => _alpha; set => SetProperty(ref _alpha, value); }

        /// <summary>
        /// All channels start at zero, giving a luminance, saturation and hue of 0.
        /// </summary>
        public ColorModel()
        {
            SetHSL();
        }

        /// <summary>
        /// Copies the color and moves its luminance by 12 points per degree, clamped to 0 to 100.
        /// For (125,30,30), which has luminance 30, passing -2 sets luminance 6 and regenerates RGB
        /// as (25,6,6), keeping hue 0 and saturation 61.
        /// </summary>
        public ColorModel TonalityChange(int Degrees)
        {
            ColorModel color = new ColorModel(Red, Green, Blue, Alpha);
            color.Luminance += (12 * Degrees);
            return color;
        }

        /// <summary>
        /// Channels go straight into the fields, and HSL is computed once afterwards. For
        /// (125,30,30) that gives luminance 30, saturation 61 and hue 0.
        /// </summary>
        public ColorModel(int red, int green, int blue, int alpha = 255)
        {
            _red = red;
            _green = green;
            _blue = blue;
            SetHSL();
            Alpha = alpha;
        }
        public ColorModel(string Hex)
        {
            // Accepts a # followed by 3, 4, 6 or 8 hex digits in either case; anything else
            // throws. In the 4- and 8-digit forms the alpha comes first.
            var isHex = Regex.IsMatch(Hex, @"(^#[0-9A-F]{6}$)|(^#[0-9A-F]{3}$)|(^#[0-9A-F]{4}$)|(^#[0-9A-F]{8}$)", RegexOptions.IgnoreCase);
            if (isHex)
            {
                Hex = Hex.Replace("#", "");
                switch (Hex.Length)
                {
                    // The short form doubles each digit, so "#F0A" gives red 0xFF, green 0x00 and
                    // blue 0xAA with full alpha.
                    case 3:
                        _red = int.Parse(Hex.Substring(0, 1) + Hex.Substring(0, 1), System.Globalization.NumberStyles.HexNumber);
                        _green = int.Parse(Hex.Substring(1, 1) + Hex.Substring(1, 1), System.Globalization.NumberStyles.HexNumber);
                        _blue = int.Parse(Hex.Substring(2, 1) + Hex.Substring(2, 1), System.Globalization.NumberStyles.HexNumber);
                        SetHSL();
                        Alpha = 255;
                        break;
                    // Four digits read as ARGB, so "#8F0A" gives alpha 0x88 and the same channels
                    // as "#F0A".
                    case 4:
                        _red = int.Parse(Hex.Substring(1, 1) + Hex.Substring(1, 1), System.Globalization.NumberStyles.HexNumber);
                        _green = int.Parse(Hex.Substring(2, 1) + Hex.Substring(2, 1), System.Globalization.NumberStyles.HexNumber);
                        _blue = int.Parse(Hex.Substring(3, 1) + Hex.Substring(3, 1), System.Globalization.NumberStyles.HexNumber);
                        Alpha = int.Parse(Hex.Substring(0, 1) + Hex.Substring(0, 1), System.Globalization.NumberStyles.HexNumber);
                        SetHSL();
                        break;
                    case 6:
                        _red = int.Parse(Hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                        _green = int.Parse(Hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
                        _blue = int.Parse(Hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
                        SetHSL();
                        Alpha = 255;
                        break;
                    // Eight digits read as AARRGGBB, the same layout ToHex writes, so ToHex output
                    // parses back to the same channels.
                    case 8:
                        _red = int.Parse(Hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
                        _green = int.Parse(Hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
                        _blue = int.Parse(Hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
                        SetHSL();
                        Alpha = int.Parse(Hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                        break;
                }
            }
            else
            {
                throw new Exception("Hexadecimal string is not valid");
            }
        }

        /// <summary>
        /// Emits eight uppercase digits with alpha first, so (125,30,30,255) becomes "#FF7D1E1E".
        /// </summary>
        public string ToHex()
        {
            return $"#{Alpha:X2}{Red:X2}{Green:X2}{Blue:X2}";
        }

        /// <summary>
        /// Weights the channels into a perceived brightness and inverts it. Light colors get opaque
        /// black and dark ones opaque white. (125,30,30) weighs 58.4 of 255, so brightness is about
        /// 0.77 and the result is white.
        /// </summary>
        public ColorModel ToContrast()
        {
            double brightness = 1d - ((0.299 * Red + 0.587 * Green + 0.114 * Blue) / 255);
            int value = brightness < 0.5 ? 0 : 255;

            return new ColorModel(value, value, value, 255);
        }

        public ColorModel ToContrastTransparent()
        {
            double brightness = 1d - ((0.299 * Red + 0.587 * Green + 0.114 * Blue) / 255);
            int value = brightness < 0.5 ? 0 : 255;
            // Makes the same black-or-white choice as ToContrast, but black gets alpha 51 and
            // white gets alpha 121.
            int transparent = brightness < 0.5 ? 51 : 121;

            return new ColorModel(value, value, value, transparent);
        }

        /// <summary>
        /// Returns a copy with the same RGB and a new alpha; the copy computes its own HSL.
        /// </summary>
        public ColorModel GetTransparency(int alpha)
        {
            return new ColorModel(Red, Green, Blue, alpha);
        }

        #region Convert HSL
        /// <summary>
        /// Reading fills any missing HSL cache from the current channels. The returned value is the
        /// cached luminance, which a Luminance, Saturation or Hue write may have set directly.
        /// </summary>
        [JsonIgnore]
        public int Luminance {
            get {
                if (!_luminance.HasValue)
                {
                    SetLuminance();
                    if (!_hue.HasValue)
                        SetHue();

                    if (!_saturation.HasValue)
                        SetSaturation();
                }
                return _luminance.Value;
            }
            // Hue and saturation are first recomputed from the current RGB, so the new luminance
            // is combined with the color actually held. The value is then clamped to 0 to 100
            // before RGB is rebuilt.
            set
            {
                SetHue();
                SetSaturation();
                _luminance = value > 100 ? 100 : value < 0 ? 0 : value;
                SetRGB();
            }
        }

        [JsonIgnore]
        public int Saturation
        {
            get
            {
                if (!_saturation.HasValue)
                {
                    if (!_luminance.HasValue)
                        SetLuminance();
                    SetSaturation();
                    if (!_hue.HasValue)
                        SetHue();
                }
                // Luminance and hue are refreshed from RGB on every read, even when saturation was
                // already cached. Any value set through the Luminance or Hue setters is therefore
                // replaced by the one derived from RGB.
                SetLuminance();
                SetHue();
                return _saturation.Value;
            }
            set
            {
                // Values above 100 are capped. Unlike the other two setters, this one uses the
                // cached luminance and hue as they are, without refreshing them from RGB.
                _saturation = value > 100 ? 100 : value;
                SetRGB();
            }
        }

        [JsonIgnore]
        public int Hue
        {
            get
            {
                if (!_hue.HasValue)
                {
                    if (!_luminance.HasValue)
                        SetLuminance();
                    if (!_saturation.HasValue)
                        SetSaturation();
                    SetHue();
                }
                return _hue.Value;
            }
            set
            {
                // Luminance and saturation are refreshed from RGB, then the hue is wrapped: 370
                // becomes 10, -30 becomes 330 and -400 becomes 320, while 360 itself is kept.
                SetLuminance();
                SetSaturation();
                _hue = Math.Abs(value) > 360 ? value < 0 ? (value % 360) + 360 : value % 360 : value < 0 ? value + 360 : value;
                SetRGB();
            }
        }

        /// <summary>
        /// Luminance is the mean of the largest and smallest channel as a percentage of 255;
        /// (125,30,30) gives 155/510, which rounds to 30.
        /// </summary>
        private void SetLuminance()
        {
            _luminance = (int)Math.Round(((Math.Max(Red, Math.Max(Green, Blue)) + Math.Min(Red, Math.Min(Green, Blue))) / 510f) * 100);
        }

        /// <summary>
        /// For a gray (max equal to min) an existing saturation is kept and only a missing one
        /// becomes 0. Otherwise the formula splits on luminance, and (125,30,30) at luminance 30
        /// gives 95/155, which rounds to 61.
        /// </summary>
        private void SetSaturation()
        {
            float max = Math.Max(Red, Math.Max(Green, Blue));
            float min = Math.Min(Red, Math.Min(Green, Blue));

            if (max == min)
                _saturation = (!_saturation.HasValue) ? 0 : _saturation;
            else
            {
                if (Luminance < 50)
                {
                    _saturation = (int)Math.Round((max - min) / (max + min) * 100);
                }
                else
                {
                    _saturation = (int)Math.Round((max - min) / (510f - max - min) * 100);
                }
            }

        }

        /// <summary>
        /// The largest channel picks the base: 0 for red, 2 for green, 4 for blue. The difference
        /// of the other two over the spread gives the offset, and the sum times 60 gives degrees,
        /// with negatives wrapped by 360. For example (255,0,128) gives about -30.1, which becomes
        /// 330.
        /// </summary>
        private void SetHue()
        {
            float h;
            float max = Math.Max(Red, Math.Max(Green, Blue));
            float min = Math.Min(Red, Math.Min(Green, Blue));

            if (max == min)
                _hue = (!_hue.HasValue) ? 0 : _hue;
            else
            {
                if (Red >= Math.Max(Blue, Green))
                    h = ((Green - Blue) / ((float)Red - Math.Min(Blue, Green)));
                else
                    if (Green >= Math.Max(Red, Blue))
                    h = (float)(2d + ((Blue - Red) / ((float)Green - Math.Min(Blue, Red))));
                else
                    h = (float)(4d + ((Red - Green) / ((float)Blue - Math.Min(Green, Red))));

                _hue = (int)Math.Round(h < 0 ? (h * 60) + 360 : h * 60);
            }
        }

        /// <summary>
        /// The order matters: SetSaturation reads Luminance, so luminance must be computed first.
        /// </summary>
        private void SetHSL()
        {
            SetLuminance();
            SetSaturation();
            SetHue();
        }

        /// <summary>
        /// Rebuilds the channels from the cached HSL. Zero saturation goes through the Red, Green
        /// and Blue setters, so SetHSL runs again and keeps the existing hue and saturation.
        /// Otherwise the fields are written directly, bypassing SetProperty, and the cached HSL
        /// stays exactly as set.
        /// </summary>
        private void SetRGB()
        {
            if (_saturation == 0)
            {
                Red = (int)Math.Round(255 * ((float)_luminance.Value / 100));
                Green = Red;
                Blue = Red;
                return;
            }

            // TempVal1 is L(1+S) below 50 percent luminance and L+S-LS otherwise, and TempVal2 is
            // 2L minus it. For luminance 30 and saturation 61 these are 0.483 and 0.117.
            float TempVal1 = (_luminance < 50) ? ((float)_luminance.Value / 100) * (1 + ((float)_saturation.Value / 100)) : (((float)_luminance.Value + _saturation.Value) / 100) - (_luminance.Value * ((float)_saturation.Value / 10000));
            float TempVal2 = 2 * ((float)_luminance.Value / 100) - TempVal1;

            // Each channel samples the hue a third of a turn apart, with red ahead and blue
            // behind, wrapped into 0 to 1. At hue 0, red samples 1/3, green 0 and blue 2/3.
            float TempHue = (float)_hue.Value / 360;
            float TempColorR = TempHue + 0.33333334f;
            float TempColorG = TempHue;
            float TempColorB = TempHue - 0.33333334f;

            TempColorR = (TempColorR < 0) ? (float)(TempColorR - Math.Truncate(TempColorR)) + 1 : (TempColorR > 1) ? (float)(TempColorR - Math.Truncate(TempColorR)) : TempColorR;
            TempColorG = (TempColorG < 0) ? (float)(TempColorG - Math.Truncate(TempColorG)) + 1 : (TempColorG > 1) ? (float)(TempColorG - Math.Truncate(TempColorG)) : TempColorG;
            TempColorB = (TempColorB < 0) ? (float)(TempColorB - Math.Truncate(TempColorB)) + 1 : (TempColorB > 1) ? (float)(TempColorB - Math.Truncate(TempColorB)) : TempColorB;

            // At hue 0, red lands on the flat top and takes 0.483, while green and blue take about
            // 0.117, giving (123,30,30). Converting (125,30,30) to HSL and back thus loses two
            // units of red to rounding.
            TempColorR = NormalizedColor(TempVal1, TempVal2, TempColorR);
            TempColorG = NormalizedColor(TempVal1, TempVal2, TempColorG);
            TempColorB = NormalizedColor(TempVal1, TempVal2, TempColorB);

            // Folds any result that left the 0 to 1 range back into it before scaling to 0 to 255.
            TempColorR = (TempColorR < 0) ? (float)Math.Abs((TempColorR - Math.Truncate(TempColorR))) : (TempColorR > 1) ? (float)(TempColorR - Math.Truncate(TempColorR)) : TempColorR;
            TempColorG = (TempColorG < 0) ? (float)Math.Abs((TempColorG - Math.Truncate(TempColorG))) : (TempColorG > 1) ? (float)(TempColorG - Math.Truncate(TempColorG)) : TempColorG;
            TempColorB = (TempColorB < 0) ? (float)Math.Abs((TempColorB - Math.Truncate(TempColorB))) : (TempColorB > 1) ? (float)(TempColorB - Math.Truncate(TempColorB)) : TempColorB;

            _red = (int)Math.Round(TempColorR * 255);
            _green = (int)Math.Round(TempColorG * 255);
            _blue = (int)Math.Round(TempColorB * 255);
        }

        /// <summary>
        /// Applies a piecewise channel curve over one hue turn. It ramps from TempVal2 up to
        /// TempVal1 over the first sixth and holds TempVal1 up to one half. It then ramps back down
        /// by two thirds and stays at TempVal2 for the rest.
        /// </summary>
        private float NormalizedColor(float TempVal1, float TempVal2, float TempColor)
        {
            if ((TempColor * 6) < 1)
            {
                TempColor = TempVal2 + (TempVal1 - TempVal2) * 6 * TempColor;
            }
            else
            {
                if ((TempColor * 2) < 1)
                {
                    TempColor = TempVal1;
                }
                else
                {
                    if ((TempColor * 3) < 2)
                    {
                        TempColor = TempVal2 + (TempVal1 - TempVal2) * ((0.6666667f) - TempColor) * 6;
                    }
                    else
                    {
                        TempColor = TempVal2;
                    }
                }
            }
            return TempColor;
        }
        #endregion
    }
}
