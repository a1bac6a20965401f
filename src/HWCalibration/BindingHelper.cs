/*
 * Wraps a jagged list of lists in a DataView that a grid can bind to, with edits going to the
 * original lists in place. Each cell holds a Ref<T> whose getter and setter index back into
 * list2d, so the table keeps no copies of the values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace HWCalibration
{
    class BindingHelper
    {
        public DataView GetBindable2DViewFromIList<T>(IList list2d)
        {
            DataTable result = new DataTable();
            // The column count is taken from the first inner list; an empty list2d throws here.
            for (int i = 0; i < ((IList)list2d[0]).Count; i++)
            {
                result.Columns.Add(Convert.ToString(i), typeof(Ref<T>));
            }

            for (int i = 0; i < list2d.Count; i++)
            {
                DataRow dr = result.NewRow();
                result.Rows.Add(dr);
            }

            DataView dvResult = new DataView(result);
            for (int i = 0; i < list2d.Count; i++)
            {
                for (int j = 0; j < ((IList)list2d[i]).Count; j++)
                {
                    // Each closure captures its own copies of i and j, so it keeps this cell's
                    // indices rather than the loop's final values.
                    int iCopy = i;
                    int jCopy = j;
                    Ref<T> theRef = new Ref<T>(
                        () => (list2d[iCopy] as IList<T>)[jCopy],
                        delegate(T z) { (list2d[iCopy] as IList<T>)[jCopy] = z; }
                    );
                    dvResult[i][j] = theRef;
                }
            }

            return dvResult;
        }
    }
}
