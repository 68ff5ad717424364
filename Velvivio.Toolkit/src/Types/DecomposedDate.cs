/*
 * Holds a date as separate year, month and day parts, any of which may be null; the parts are not
 * checked against each other.
 */
namespace Velvivio.Toolkit.Types {
    public class DecomposedDate {
        public DecomposedDate(int? year, int? month, int? day) {
            Year = year;
            Month = month;
            Day = day;
        }

        public int? Year { get; }
        public int? Month { get; }
        public int? Day { get; }
    }
}
