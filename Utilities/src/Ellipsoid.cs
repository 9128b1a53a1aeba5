namespace Utilities
{
    /// <summary>
    /// Класс, описывающий элиипсоид земли.
    /// </summary>
    public class Ellipsoid
    {
        /// <summary>
        /// Stored in the units the caller passes; every derived axis below comes out in those same
        /// units.
        /// </summary>
        internal double semiMajorAxis;
        /// <summary>
        /// Kept as 1/f rather than f so that an infinite value can describe a sphere: 1/∞ gives a
        /// flattening of exactly zero.
        /// </summary>
        internal double inverseFlattening;
        /// <summary>
        /// Only set by the three-argument constructor, so every predefined ellipsoid below leaves
        /// it null.
        /// </summary>
        public string nameStr;

        /// <summary>
        /// Создает экземпляр.
        /// </summary>
        /// <param name="a">Большая полуось.</param>
        /// <param name="invF">Обратное сжатие.</param>
        public Ellipsoid(double a, double invF)
        {
            semiMajorAxis = a;
            inverseFlattening = invF;
        }

        /// <summary>
        /// Создает экземпляр.
        /// </summary>
        /// <param name="a">Большая полуось.</param>
        /// <param name="invF">Обратное сжатие.</param>
        /// <param name="name">Название.</param>
        public Ellipsoid(double a, double invF, string name) : this(a, invF)
        {
            nameStr = name;
        }

        /// <summary>
        /// Название эллипсоида.
        /// </summary>
        public string NameStr
        {
            get { return nameStr; }
        }

        /// <summary>
        /// Большая полуось.
        /// </summary>
        public double SemiMajorAxis
        {
            get { return semiMajorAxis; }
        }

        /// <summary>
        /// Малая полуось.
        /// </summary>
        public double SemiMinorAxis
        {
            // b = a(1 - f). For WGS 84, 6378137 × (1 - 1/298.257223563) ≈ 6356752.314; with an
            // infinite 1/f this returns a itself.
            get { return this.semiMajorAxis * (1 - 1 / this.inverseFlattening); }
        }

        /// <summary>
        /// Сжатие.
        /// </summary>
        public double Flattening
        {
            // Derived on every read rather than cached, so it is always consistent with the stored
            // inverse value.
            get { return 1 / this.inverseFlattening; }
        }

        /// <summary>
        /// Обратное сжатие.
        /// </summary>
        public double InverseFlattening
        {
            get { return this.inverseFlattening; }
        }

        #region Static members

        /// <summary>
        /// Эллипсоид "Airy 1830".
        /// </summary>
        public static readonly Ellipsoid ELL_AIRY_1830 = new Ellipsoid(6377563.396, 299.3249646);

        /// <summary>
        /// Эллипсоид "Airy Modified 1849".
        /// </summary>
        public static readonly Ellipsoid ELL_AIRY_MODIFIED_1849 = new Ellipsoid(6377340.189, 299.3249646);

        /// <summary>
        /// Эллипсоид "Australian national spheroid".
        /// </summary>
        public static readonly Ellipsoid ELL_AUSTRALIAN_NATIONAL_SPHEROID = new Ellipsoid(6378160, 298.25);

        /// <summary>
        /// Эллипсоид "Bessel 1841".
        /// </summary>
        public static readonly Ellipsoid ELL_BESSEL_1841 = new Ellipsoid(6377397.155, 299.1528128);

        /// <summary>
        /// Эллипсоид "Bessel modified".
        /// </summary>
        public static readonly Ellipsoid ELL_BESSEL_MODIFIED = new Ellipsoid(6377492.018, 299.1528128);

        /// <summary>
        /// Эллипсоид "Bessel - (Namibia) GLM".
        /// </summary>
        public static readonly Ellipsoid ELL_BESSEL_NAMIBIA_GLM = new Ellipsoid(6377483.86528042, 299.1528128);

        /// <summary>
        /// Эллипсоид "Clarke 1858".
        /// </summary>
        public static readonly Ellipsoid ELL_CLARKE_1858 = new Ellipsoid(6378293.64520876, 294.260676369261);

        /// <summary>
        /// Эллипсоид "Clarke 1866".
        /// </summary>
        public static readonly Ellipsoid ELL_CLARKE_1866 = new Ellipsoid(6378206.4, 294.978698213898);

        /// <summary>
        /// Эллипсоид "Clarke 1866 (Michigan)".
        /// </summary>
        public static readonly Ellipsoid ELL_CLARKE_1866_MICHIGAN = new Ellipsoid(6378450.04754889, 294.978697164674);

        /// <summary>
        /// Эллипсоид "Clarke 1880 (Benoit)".
        /// </summary>
        public static readonly Ellipsoid ELL_CLARKE_1880_BENOIT = new Ellipsoid(6378300.789, 293.466315538981);

        /// <summary>
        /// Эллипсоид "Clarke 1880 (IGN)".
        /// </summary>
        public static readonly Ellipsoid ELL_CLARKE_1880_IGN = new Ellipsoid(6378249.2, 293.466021293627);

        /// <summary>
        /// Эллипсоид "Clarke 1880 (RGS)".
        /// </summary>
        public static readonly Ellipsoid ELL_CLARKE_1880_RGS = new Ellipsoid(6378249.145, 293.465);

        /// <summary>
        /// Эллипсоид "Clarke 1880 (Arc)".
        /// </summary>
        public static readonly Ellipsoid ELL_CLARKE_1880_ARC = new Ellipsoid(6378249.145, 293.4663077);

        /// <summary>
        /// Эллипсоид "Clarke 1880 (SGA 1922)".
        /// </summary>
        public static readonly Ellipsoid ELL_CLARKE_1880_SGA_1922 = new Ellipsoid(6378249.2, 293.46598);

        /// <summary>
        /// Эллипсоид "Everest (1830 (1937 Adjustment))".
        /// </summary>
        public static readonly Ellipsoid ELL_EVEREST_1830_1937_ADJUSTMENT = new Ellipsoid(6377276.345, 300.8017);

        /// <summary>
        /// Эллипсоид "Everest (1830 (1967 Definition))".
        /// </summary>
        public static readonly Ellipsoid ELL_EVEREST_1830_1967_DEFINITION = new Ellipsoid(6377298.556, 300.8017);

        /// <summary>
        /// Эллипсоид "Everest (1830 Modified)".
        /// </summary>
        public static readonly Ellipsoid ELL_EVEREST_1830_MODIFIED = new Ellipsoid(6377304.063, 300.8017);

        /// <summary>
        /// Эллипсоид "GRS 1980".
        /// </summary>
        public static readonly Ellipsoid ELL_GRS_1980 = new Ellipsoid(6378137, 298.257222101);

        /// <summary>
        /// Эллипсоид "Helmert 1906".
        /// </summary>
        public static readonly Ellipsoid ELL_HELMERT_1906 = new Ellipsoid(6378200, 298.3);

        /// <summary>
        /// Эллипсоид "Indonesian National Spheroid".
        /// </summary>
        public static readonly Ellipsoid ELL_INDONESIAN_NATIONAL_SPHEROID = new Ellipsoid(6378160, 298.247);

        /// <summary>
        /// Эллипсоид "International 1924".
        /// </summary>
        public static readonly Ellipsoid ELL_INTERNATIONAL_1924 = new Ellipsoid(6378388.0, 297.0);

        /// <summary>
        /// Эллипсоид "Krassowsky 1940".
        /// </summary>
        public static readonly Ellipsoid ELL_KRASSOWSKY_1940 = new Ellipsoid(6378245, 298.3);

        /// <summary>
        /// Эллипсоид "NWL 9D".
        /// </summary>
        public static readonly Ellipsoid ELL_NWL_9D = new Ellipsoid(6378145, 298.25);

        /// <summary>
        /// Эллипсоид "Plessis 1817 (France)".
        /// </summary>
        public static readonly Ellipsoid ELL_PLESSIS_1817 = new Ellipsoid(6376523, 308.64);

        /// <summary>
        /// Эллипсоид "Struve 1860".
        /// </summary>
        public static readonly Ellipsoid ELL_STRUVE_1860 = new Ellipsoid(6378298.3, 294.73);

        /// <summary>
        /// Эллипсоид "War Office".
        /// </summary>
        public static readonly Ellipsoid ELL_WAR_OFFICE = new Ellipsoid(6378300, 296);

        /// <summary>
        /// Эллипсоид "WGS 84".
        /// </summary>
        public static readonly Ellipsoid ELL_WGS_84 = new Ellipsoid(6378137, 298.257223563);

        /// <summary>
        /// Эллипсоид "GEM 10C".
        /// </summary>
        public static readonly Ellipsoid ELL_GEM_10C = new Ellipsoid(6378137, 298.257223563);

        /// <summary>
        /// Эллипсоид "OSU86F".
        /// </summary>
        public static readonly Ellipsoid ELL_OSU86F = new Ellipsoid(6378136.2, 298.257223563);

        /// <summary>
        /// Эллипсоид "OSU91A".
        /// </summary>
        public static readonly Ellipsoid ELL_OSU91A = new Ellipsoid(6378136.3, 298.257223563);

        /// <summary>
        /// Эллипсоид "Clarke 1880".
        /// </summary>
        public static readonly Ellipsoid ELL_CLARKE_1880 = new Ellipsoid(6378249.144808011, 293.465);

        /// <summary>
        /// Эллипсоид "Clarke 1880 (International Foot))".
        /// </summary>
        public static readonly Ellipsoid ELL_CLARKE_1880_INTERNATIONAL_FOOT = new Ellipsoid(6378306.3696, 293.46630765563);

        /// <summary>
        /// Эллипсоид "GRS 1967/ Modified".
        /// </summary>
        public static readonly Ellipsoid ELL_GRS_1967 = new Ellipsoid(6378160, 298.24716742700);

        /// <summary>
        /// Эллипсоид "Average Terrestrial System 1977".
        /// </summary>
        public static readonly Ellipsoid ELL_AVERAGE_TERRESTRIAL_SYSTEM_1977 = new Ellipsoid(6378135, 298.257);

        /// <summary>
        /// Эллипсоид "Everest (1830 Definition)".
        /// </summary>
        public static readonly Ellipsoid ELL_EVEREST_1830_DEFINITION = new Ellipsoid(6377299.36559538, 300.8017);

        /// <summary>
        /// Эллипсоид "WGS 72".
        /// </summary>
        public static readonly Ellipsoid ELL_WGS_72 = new Ellipsoid(6378135, 298.26);

        /// <summary>
        /// Эллипсоид "Everest (1830 (1962 Definition))".
        /// </summary>
        public static readonly Ellipsoid ELL_EVEREST_1830_1962_DEFINITION = new Ellipsoid(6377301.243, 300.8017255);

        /// <summary>
        /// Эллипсоид "Everest (1830 (1975 Definition))".
        /// </summary>
        public static readonly Ellipsoid ELL_EVEREST_1830_1975_DEFINITION = new Ellipsoid(6377299.151, 300.8017255);

        /// <summary>
        /// Эллипсоид "GRS 1980 Authalic Sphere".
        /// </summary>
        public static readonly Ellipsoid ELL_GRS_1980_AUTHALIC_SPHERE = new Ellipsoid(6371007, double.PositiveInfinity);

        /// <summary>
        /// Эллипсоид "Clarke 1866 Authalic Sphere".
        /// </summary>
        public static readonly Ellipsoid ELL_CLARKE_1866_AUTHALIC_SPHERE = new Ellipsoid(6370997, double.PositiveInfinity);

        /// <summary>
        /// Эллипсоид "International 1924 Authalic Sphere".
        /// </summary>
        public static readonly Ellipsoid ELL_INTERNATIONAL_1924_AUTHALIC_SPHERE = new Ellipsoid(6371228, double.PositiveInfinity);

        /// <summary>
        /// Эллипсоид "Hughes 1980".
        /// </summary>
        public static readonly Ellipsoid ELL_HUGHES_1980 = new Ellipsoid(6378273, 298.279411123064);

        /// <summary>
        /// Эллипсоид "Xian 1980".
        /// </summary>
        public static readonly Ellipsoid ELL_XIAN_1980 = new Ellipsoid(6378140, 298.257);

        /// <summary>
        /// Эллипсоид "GRS 1967 Truncated (SAD69)".
        /// </summary>
        public static readonly Ellipsoid ELL_GRS_1967_SAD69 = new Ellipsoid(6378160, 298.25);

        /// <summary>
        /// Эллипсоид "Danish 1876".
        /// </summary>
        public static readonly Ellipsoid ELL_DANISH_1876 = new Ellipsoid(6377019.27, 300.0);

        /// <summary>
        /// Эллипсоид "Hough 1960".
        /// </summary>
        public static readonly Ellipsoid ELL_HOUGH_1960 = new Ellipsoid(6378270.0, 297.0);

        /// <summary>
        /// Эллипсоид "Everest (1830 (RSO 1969)".
        /// </summary>
        public static readonly Ellipsoid ELL_EVEREST_1830_RSO_1969 = new Ellipsoid(6377295.664, 300.8017);

        /// <summary>
        /// Эллипсоид "PZ-90".
        /// </summary>
        public static readonly Ellipsoid ELL_PZ_90 = new Ellipsoid(6378136, 298.257839303);

        #endregion
    }
}
