/*
 * Adds up the rendered Height of a grid's children in Children order, skipping those whose index
 * is listed. Heights are summed, so children placed side by side in one row each count.
 */
using System.Linq;
using Xamarin.Forms;

namespace Velvivio.Toolkit.Extensions
{
    public static class GridExtension
    {
        public static double Height(this Grid grid, params int[] indexIgnored)
        {
            var totalHeight = 0d;

            for (int i = 0, max = grid.Children.Count; i < max; i++)
            {
                if (!indexIgnored.Contains(i))
                {
                    totalHeight += grid.Children[i].Height;
                }
            }

            return totalHeight;
        }
    }
}
