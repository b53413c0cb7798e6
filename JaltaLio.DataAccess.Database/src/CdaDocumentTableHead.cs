/*
 * Builds the header row of a narrative table. The header string is split on '|', and each piece
 * becomes one header cell in a single row; one overload also sets each cell's column span.
 */
using System.Linq;
using JaltaLio.Cda;

namespace JaltaLio.DataAccess.Database
{
    public partial class CdaDocument
    {
        /// <summary>
        /// nColSpan is read at the same position as each piece, so it needs at least as many
        /// elements as there are pieces. For example, "A|B" with {2,1} gives colspans "2" and "1".
        /// </summary>
        private StrucDocTr[] getHead(string strHeader, int[] nColSpan)
        {
            var nCount = 0;

            var strucDocTh = new StrucDocTh[strHeader.Split('|').Count()];

            foreach (var header in strHeader.Split('|'))
            {
                strucDocTh[nCount] = new StrucDocTh
                {
                    Text    = new[] { header },
                    colspan = nColSpan[nCount].ToString()
                };

                nCount += 1;
            }

            return new[]
            {
                new StrucDocTr { Items = strucDocTh }
            };
        }

        /// <summary>
        /// For example, "Planned Activity|Planned Date" gives one row of two cells, and a string
        /// with no '|' gives one cell.
        /// </summary>
        private StrucDocTr[] getHead(string strHeader)
        {
            var nCount = 0;

            var strucDocTh = new StrucDocTh[strHeader.Split('|').Count()];

            foreach (var header in strHeader.Split('|'))
            {
                strucDocTh[nCount] = new StrucDocTh
                {
                    Text = new[] { header }
                };

                nCount += 1;
            }

            return new[]
            {
                new StrucDocTr { Items = strucDocTh }
            };
        }
    }
}
