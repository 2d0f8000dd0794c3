/*
 * Converts WPF colours to and from an HSL form whose alpha, hue, saturation and lightness are each
 * scaled to a 0–255 byte, and builds variants from colours. ToHSL goes through System.Drawing's
 * hue, saturation and brightness. FromHSL rebuilds RGB from the 60-degree sector the hue falls in.
 * Blend cuts saturation and replaces lightness, Fade replaces alpha, and Shade mixes two colours
 * channel by channel.
 */
using System;
using System.Windows;
using System.Windows.Media;


namespace SmartCenter
{
    internal class ColorUtilities
    {
        #region HSL

        /// <summary>
        /// This class represents a color in the HSL (hue/saturation/lightness) format.
        /// Like RGB and Alpha, values are 0-255.
        /// </summary>
        public class HSLColor
        {
            /// <summary>
            /// Alpha 0-255
            /// </summary>
            private byte _A;

            /// <summary>
            /// Hue 0-255
            /// </summary>
            private byte _H;

            /// <summary>
            /// Saturation 0-255
            /// </summary>
            private byte _S;

            /// <summary>
            /// Lightness 0-255
            /// </summary>
            private byte _L;

            /// <summary>
            /// Alpha 0-255
            /// </summary>
            public byte A
            {
                get
                {
                    return _A;
                }
                set
                {
                    _A = value;
                }
            }

            /// <summary>
            /// Hue 0-255
            /// </summary>
            public byte H
            {
                get
                {
                    return _H;
                }
                set
                {
                    _H = value;
                }
            }

            /// <summary>
            /// Saturation 0-255
            /// </summary>
            public byte S
            {
                get
                {
                    return _S;
                }
                set
                {
                    _S = value;
                }
            }

            /// <summary>
            /// Lightness 0-255
            /// </summary>
            public byte L
            {
                get
                {
                    return _L;
                }
                set
                {
                    _L = value;
                }
            }

            /// <summary>
            /// Initalizes a new instance of the class.
            /// Considers the values to be 0-255.
            /// </summary>
            public HSLColor(byte a, byte h, byte s, byte l)
            {
                _A = a;
                _H = h;
                _S = s;
                _L = l;
            }

            /// <summary>
            /// Creates a new instance of the <strong>HSLColor</strong> class from the specified alpha value (0-255), Hue (0-255), Saturation (0-255), and Luminosity (0-255).
            /// </summary>
            /// <param name="a">
            /// The alpha value for the new <strong>HSLColor</strong>. Valid values are 0-255.
            /// </param>
            /// <param name="h">
            /// The hue value for the new <strong>HSLColor</strong>. Valid values are 0-255.
            /// </param>
            /// <param name="s">
            /// The saturation value for the new <strong>HSLColor</strong>. Valid values are 0-255.
            /// </param>
            /// <param name="l">
            /// The luminosity value for the new <strong>HSLColor</strong>. Valid values are 0-255.
            /// </param>
            /// <returns>
            /// The <strong>HSLColor</strong> that this method creates.
            /// </returns>
            public static HSLColor FromAhsl(byte a, byte h, byte s, byte l)
            {
                return new HSLColor(a, h, s, l);
            }

            public override String ToString()
            {
                // Each byte is written in hex without padding, so the length varies: A=255, H=5,
                // S=16, L=0 gives "#FF5100".
                return "#" + _A.ToString("X") + _H.ToString("X") + _S.ToString("X") + _L.ToString("X");
            }
        }
        #endregion

        public static Color Blend(HSLColor hsl, byte saturation, byte lightness)
        {
            // Keeps alpha and hue, multiplies saturation by saturation/255 and replaces lightness
            // outright. Example: S=200 with saturation=128 gives 200 × 0.50196 = 100.39, which
            // rounds to 100.
            HSLColor hslcolor = new HSLColor(hsl.A, hsl.H, System.Convert.ToByte(System.Convert.ToSingle(hsl.S) * (System.Convert.ToSingle(saturation) / System.Convert.ToSingle(255))), lightness);
            return FromHSL(hslcolor);
        }

        public static HSLColor ToHSL(Color rgb)
        {

            System.Drawing.Color source = System.Drawing.Color.FromArgb(System.Convert.ToInt32(rgb.A), System.Convert.ToInt32(rgb.R), System.Convert.ToInt32(rgb.G), System.Convert.ToInt32(rgb.B));
            // GetHue gives degrees and the other two give 0–1; each is scaled to 0–255 and
            // rounded. Example: pure red gives hue 0, saturation 255 and lightness 127.5, which
            // rounds to the even value 128. One hue step is about 1.41 degrees, so hue precision
            // is lost.
            return HSLColor.FromAhsl(source.A, System.Convert.ToByte((source.GetHue()/360)*255), System.Convert.ToByte((source.GetSaturation()/1)*255), System.Convert.ToByte((source.GetBrightness()/1)*255));
        }

        public static Color FromHSL(HSLColor hsl)
        {
            byte a = hsl.A;
            float H = (System.Convert.ToSingle(hsl.H) / 255) * 360;
            float S = System.Convert.ToSingle(hsl.S) /255;
            float L = System.Convert.ToSingle(hsl.L) / 255;
            
            // Any component outside its range gives a colour with all channels at zero.
            if( (0 > a || 255 < a) || (0 > H || 360 < H) || (0 > S || 1 < S) || (0 > L || 1 < L) )
                    return (Color)ColorConverter.ConvertFromString("#00000000"); 

            // With zero saturation every channel equals lightness, giving a grey.
            if (0 == S) 
                return Color.FromArgb(a, System.Convert.ToByte(L * 255), System.Convert.ToByte(L * 255), System.Convert.ToByte(L * 255));

            float t1, t2;
            // t1 becomes the largest channel and t2 the smallest, with t1 + t2 = 2L in both
            // branches. Example: L = 0.5 and S = 1 give t1 = 1 and t2 = 0.
            if (.5 <= L) 
            {
                t1 = L - L * S + S;
                t2 = L + L * S - S;
            }
            else 
            {
                t1 = L + L * S;
                t2 = L - L * S;
            }   

            // index is the 60-degree sector, from 0 to 5. H = 360 gives 6, which matches no case
            // and falls through to the sector-0 return. There H2 works out to 0 and t3 = t2, so
            // the result is the same as for H = 0.
            int   index = (int)Math.Floor( H / 60 );          
            float H2    = H;
                    
            if( 300 <= H ) 
                H2 -= 360;
                    
            H2       =  H2 / 60;
            // Makes H2 the offset from the sector's nearest primary hue: it lies in [0,1) for even
            // sectors and in [-1,0) for odd ones. Hues of 300 and above were moved below zero
            // first so that sector 5 fits this pattern.
            H2       -= 2f * (float)Math.Floor((index + 1) % 6 / 2.0);
            // t3 is the middle channel. It rises from t2 toward t1 across an even sector and falls
            // from t1 toward t2 across an odd one. Example: H = 90, L = 0.5, S = 1 gives index 1
            // and H2 = -0.5, so t3 = 0.5, which becomes 128, and the result is (128, 255, 0).
            float t3 = (0 == index % 2) ? H2 * (t1 - t2) + t2 : t2 - H2 * (t1 - t2);
            
            byte t1b = Convert.ToByte(t1 * 255);
            byte t2b = Convert.ToByte(t2 * 255);
            byte t3b = Convert.ToByte(t3 * 255);
                    
            // Each sector assigns the largest, smallest and middle values to a different order of
            // red, green and blue.
            switch(index) 
            {
                case 1:
                    return Color.FromArgb(a, t3b, t1b, t2b);
                case 2:
                    return Color.FromArgb(a, t2b, t1b, t3b);
                case 3:
                    return Color.FromArgb(a, t2b, t3b, t1b);
                case 4:
                    return Color.FromArgb(a, t3b, t2b, t1b);
                case 5:
                    return Color.FromArgb(a, t1b, t2b, t3b);
            }
            // 0 == index 
            return Color.FromArgb(a, t1b, t3b, t2b);
        }

        public static Color Fade(Color color, byte alpha)
        {
            // Keeps red, green and blue and replaces only alpha.
            return Color.FromArgb(alpha, color.R, color.G, color.B);
        } 

        public static Color Shade(Color from, Color to, byte by)
        {
            // by is the share of to: 0 returns from's channels and 255 returns to's. The values in
            // between are mixed linearly per channel and truncated toward zero by the byte cast.
            double dby = (double)by/255;
            double base_shade = 1.0f - dby;

            byte a = (byte)(base_shade * from.A + dby * to.A);
            byte r = (byte)(base_shade * from.R + dby * to.R);
            byte g = (byte)(base_shade * from.G + dby * to.G);
            byte b = (byte)(base_shade * from.B + dby * to.B);

            return Color.FromArgb(a, r, g, b);
        }
    }
}
