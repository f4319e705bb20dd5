/*
 * Keeps a list of 2D amplitude samples and reduces it to one averaged sample. Position and value
 * are averaged separately.
 */
using Jalbetor.Classes;
using System.Collections.Generic;

namespace Jalbetor
{
    /// <summary>
    /// Класс менеджер измерений
    /// </summary>
    public class MeasureManager
    {
        /// <summary>
        /// Starts as an empty list, so it is not null unless a subclass replaces it.
        /// </summary>
        public IList<Amplitude2D> Amplitudes { get; protected set; } = new List<Amplitude2D>();

        /// <summary>
        /// Получить средний уровень сигнала
        /// </summary>
        public Amplitude2D GetAverageAmplitude()
        {
            // Starts at zero in every field, so an empty list gives the sample (0, 0, 0).
            Amplitude2D amplitude2D = new Amplitude2D()
            {
                X = 0,
                Y = 0,
                Value = 0,
            };

            int amplitudesCount = Amplitudes.Count;
            if (amplitudesCount > 0)
            {
                foreach (Amplitude2D a in Amplitudes)
                {
                    amplitude2D.X += a.X;
                    amplitude2D.Y += a.Y;
                    amplitude2D.Value += a.Value;
                }

                // Each summed field is divided by the count. For example, X values 1 and 4 sum to
                // 5 and average to 2.5, or to 2 if X is an integer type.
                amplitude2D.X /= amplitudesCount;
                amplitude2D.Y /= amplitudesCount;
                amplitude2D.Value /= amplitudesCount;
            }

            return amplitude2D;
        }
    }
}
