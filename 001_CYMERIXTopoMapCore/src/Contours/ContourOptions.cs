using CYMERIX.TopoMap.Core.Context;

namespace CYMERIX.TopoMap.Core.Contours
{
    /// <summary>Opciones del algoritmo de isolíneas (ver docs/05 §6.1). Adaptación de los parámetros del
    /// contour de QGIS: la unidad del DEM es el metro, de ahí las tolerancias por defecto en metros.</summary>
    public sealed class ContourOptions
    {
        /// <summary>Equidistancia entre curvas (metros). Por defecto 1 m (decisión de producto).</summary>
        public double Interval { get; set; } = 1.0;

        /// <summary>Una curva maestra cada N curvas (por defecto 5).</summary>
        public int MasterEvery { get; set; } = 5;

        /// <summary>Iteraciones de suavizado Chaikin (0-3; 0 = desactivado).</summary>
        public int SmoothingIterations { get; set; }

        /// <summary>Tolerancia del Douglas-Peucker (metros; 0 = desactivado).</summary>
        public double SimplifyTolerance { get; set; }

        /// <summary>Longitud mínima de una polilínea contour para sobrevivir (metros). 0 = conserva todas.</summary>
        public double MinLength { get; set; }

        /// <summary>Tope de seguridad del número de niveles.</summary>
        public const int DefaultMaxLevels = 1000;

        public int MaxLevels { get; set; } = DefaultMaxLevels;

        /// <summary>Número cómodo de niveles para leer bien el mapa.</summary>
        public const int ComfortableLevels = 150;

        /// <summary>Valida las opciones; devuelve los mensajes de error (vacío si son válidas).</summary>
        public System.Collections.Generic.IReadOnlyList<string> Validate()
        {
            var errors = new System.Collections.Generic.List<string>();
            // Written as !(Interval > 0) so that NaN also fails; infinity is rejected separately
            // because every level index would collapse to zero or overflow.
            if (!(Interval > 0) || double.IsInfinity(Interval))
                errors.Add(Rs.IntervalNotPositive);
            if (MasterEvery < 1)
                errors.Add(Rs.MasterEveryTooSmall);
            if (SmoothingIterations < 0 || SmoothingIterations > 3)
                errors.Add(Rs.SmoothingOutOfRange);
            // A negative or NaN tolerance is an error, while 0 is valid and means simplification
            // is off.
            if (SimplifyTolerance < 0 || double.IsNaN(SimplifyTolerance))
                errors.Add(Rs.SimplifyToleranceNegative);
            if (MinLength < 0 || double.IsNaN(MinLength))
                errors.Add(Rs.MinLengthNegative);
            return errors;
        }

        /// <summary>Rango [first, last] de índices de nivel: todos los múltiplos de <see cref="Interval"/>
        /// comprendidos entre <paramref name="zMin"/> y <paramref name="zMax"/>, ambos incluidos
        /// (docs/05 §6.1).</summary>
        public static void LevelRange(double zMin, double zMax, double interval, out long first, out long last)
        {
            // The negated comparison also rejects NaN, which would otherwise turn into a
            // meaningless cast to long.
            if (!(interval > 0))
                throw new System.ArgumentOutOfRangeException(Rs.IntervalParameter);
            // Rounding up at the low end and down at the high end keeps both ends inside the
            // range, e.g. zMin 12.3, zMax 17.8, interval 5 gives first 3, last 3, which is the
            // single level 15. If first > last there are no levels.
            first = (long)System.Math.Ceiling(zMin / interval);
            last = (long)System.Math.Floor(zMax / interval);
        }

        /// <summary>Intervalo "bonito" (1·10^k, 2·10^k o 5·10^k) para que el desnivel del área dé
        /// alrededor de 150 niveles. <c>null</c> si el intervalo actual ya da ≤ 150 niveles (no hace falta
        /// recomendar nada) o si el relieve es desconocido.</summary>
        private static readonly double[] NiceIntervals = { 1, 2, 5, 10, 20, 25, 50, 100, 200, 250, 500 };

        /// <summary>
        /// Returns the first nice value larger than the current interval that brings the levels
        /// within 150. For example, relief 800 and interval 1 gives 10, since 800/10 = 80; 5 would
        /// give 160. If none fits, it falls back to the largest value, 500.
        /// </summary>
        public static double? SuggestInterval(double relief, double interval)
        {
            // NaN or non-positive relief or interval returns null, and so does a case that is
            // already readable.
            if (!(interval > 0) || !(relief > 0) || relief / interval <= ComfortableLevels)
                return null;
            foreach (double candidate in NiceIntervals)
            {
                if (candidate > interval && relief / candidate <= ComfortableLevels)
                    return candidate;
            }
            return NiceIntervals[NiceIntervals.Length - 1];
        }

        /// <summary>Indica si un nivel es de curva maestra: los múltiplos de
        /// <see cref="MasterEvery"/> NIVELES (índice del nivel), no de la cota. Tomarlo sobre la cota es
        /// inseguro con un intervalo fraccionario (0,1 ó 0,2).</summary>
        public bool IsMasterIndex(long levelIndex)
        {
            // Guards against a MasterEvery below 1 so that the modulo never divides by zero.
            long every = System.Math.Max(1, MasterEvery);
            // The double modulo also handles negative indices. For example, -5 % 5 is 0, but -3 %
            // 5 is -3, which becomes 2, so -3 is not a master level.
            return ((levelIndex % every) + every) % every == 0;
        }
    }
}
