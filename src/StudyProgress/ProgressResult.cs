/*
 * Holds a fixed-size grid of nullable values indexed by column then row, with one caption per
 * column and per row, and writes it out as a JSON object for charting. The constructor fixes the
 * sizes and stores the variant trimmed and upper-cased. Callers fill cells through the indexer or
 * the Accumulate overloads. Cells never filled stay null, and ToJson writes them as the string
 * undefined.
 */
using System;
using CommonLibrary;
using System.Text;
using System.Globalization;
using GroundSchool.Core.Utils;
using GroundSchool.Core.DataModels.UserDatabase.RawSql;
using GroundSchool.Core.Contracts.Services;
using System.Linq;

namespace GroundSchool.Core.StudyProgress
{
    public class ProgressResult : IJsonSerializable
    {
        /// <summary>
        /// dataseries indexes by column then by row 
        /// </summary>
        public double?[,] data;

        string[] columnCaptions;
        string[] rowCaptions;

        public readonly int NbColumns;
        public readonly int NbRows;
        public readonly string Variant;

        public ProgressResult(int nbColumns, int nbRows, string variant)
        {
            NbColumns = nbColumns;
            NbRows = nbRows;
            // All cells start null.
            data = new double?[NbColumns, NbRows];

            columnCaptions = new string[NbColumns];
            rowCaptions = new string[NbRows];
            // A null variant throws here.
            Variant = variant.Trim().ToUpperInvariant();
        }

        public double this[int pColumnIndex, int pRowIndex]
        {
            // Reading a cell that was never set throws, because the nullable has no value.
            get { return data[pColumnIndex, pRowIndex].Value; }
            set { data[pColumnIndex, pRowIndex] = value; }
        }

        public string GetColumnCaption(int pColumnIndex)
        {
            return columnCaptions[pColumnIndex];
        }

        public void SetColumnCaption(int pColumnIndex, string pValue)
        {
            columnCaptions[pColumnIndex] = pValue;
        }

        public string GetRowCaption(int pRowIndex)
        {
            return rowCaptions[pRowIndex];
        }

        public void SetRowCaption(int pRowIndex, string pValue)
        {
            rowCaptions[pRowIndex] = pValue;
        }

        public string ToJson()
        {
            var result = new StringBuilder();
            result.Append("{");

            // Counts and variant are written as quoted strings, not numbers.
            result.AppendFormat("\"nb_columns\":\"{0}\",\"nb_rows\":\"{1}\", \"variant\":\"{2}\",",
                                    NbColumns, NbRows, Variant);

            result.Append("\"column_captions\":[");
            for (int i = 0; i <= NbColumns - 1; i++)
            {
                if (i > 0)
                {
                    result.Append(",");
                }
                result.AppendFormat("\"{0}\"", JavaScriptRoutines
                                                  .JsonEscapeString(columnCaptions[i]));
            }
            result.Append("]");

            result.Append(",");
            result.Append("\"row_captions\":[");
            for (int i = 0; i <= NbRows - 1; i++)
            {
                if (i > 0)
                {
                    result.Append(",");
                }

                result.AppendFormat("\"{0}\"", JavaScriptRoutines
                                                   .JsonEscapeString(rowCaptions[i]));
            }
            result.Append("]");

            result.Append(",");
            result.Append("\"data\":[");
            for (int i = 0; i <= NbColumns - 1; i++)
            {
                if (i > 0)
                {
                    result.Append(",");
                }
                result.Append("[");
                for (int j = 0; j <= NbRows - 1; j++)
                {
                    if (j > 0)
                    {
                        result.Append(",");
                    }
                    // Each value is a quoted invariant-culture string and data is an array of
                    // columns, so two columns of two rows can come out as
                    // [["87.5","90"],["undefined","70"]].
                    result.AppendFormat("\"{0}\"", data[i,j].HasValue? data[i,j].Value.ToString(CultureInfo.InvariantCulture) : "undefined");
                }
                result.Append("]");
            }
            result.Append("]");

            result.Append("}");
            return result.ToString();
        }

        /// <summary>
        /// Overwrites column cells from startRowIndex onward with the series, stopping at the last
        /// row. With 5 rows, start 2 and a series of four values, rows 2 to 4 take the first three
        /// values, the fourth is dropped, and rows 0 and 1 keep their contents.
        /// </summary>
        public void Accumulate(int columnIndex, int startRowIndex, int[] dataSeries)
        {
            for (var i=0; i < NbRows; i++)
            {
                var di = i - startRowIndex;
                if ((i >= startRowIndex) && (di < dataSeries.Length))
                {
                    data[columnIndex, i] = dataSeries[di];
                }
            }
        }

        /// <summary>
        /// Overwrites one cell rather than adding to it.
        /// </summary>
        public void Accumulate(int columnIndex, int rowIndex, int cellData)
        {
            data[columnIndex, rowIndex] = cellData;
        }
    }
}
