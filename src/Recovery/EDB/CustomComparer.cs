/*
 * Orders objects numerically by parsing each one's string form as a hexadecimal big integer.
 */
namespace PrinoVex.Recovery.Edb {
    using System;
    using System.Collections;
    public class CustomComparer: IComparer {
        private System.Collections.Comparer _comparer;
        public int Compare(object x, object y) {
            // "F" sorts before "10", as 15 is less than 16, unlike plain text order.
            return _comparer.Compare(Oyster.Math.IntX.Parse(x.ToString(), 16), Oyster.Math.IntX.Parse(y.ToString(), 16));
        }
        public CustomComparer() {
            _comparer = new System.Collections.Comparer(System.Globalization.CultureInfo.CurrentCulture);
        }
    }
}
