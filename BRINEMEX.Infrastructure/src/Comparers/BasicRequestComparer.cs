using System.Collections.Generic;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Infrastructure.Comparers
{
    /// <summary>
    /// Представляет компаратор "объектов API: Дата сообщения и т.п.".
    /// </summary>
    public class BasicRequestComparer : IEqualityComparer<IDataRequest>
    {
        /// <summary>
        /// Сравнивает объекты на равенство.
        /// </summary>
        /// <param name="x">Объект x.</param>
        /// <param name="y">Объект y.</param>
        /// <returns>Если равны, возвращает истину.</returns>
        public bool Equals(IDataRequest x, IDataRequest y)
        {
            //
            // Допуск: неравенство.
            //
            if(x == null || y == null)
            {
                // Null is never equal to anything, not even another null. So two null keys do not
                // compare equal, even though both hash to 0.
                return false;
            }

            //
            // Допуск: идентификаторы типа и года равны.
            //
            if(x.TaxType != y.TaxType || x.TaxYear != y.TaxYear)
            {
                return false;
            }

            return true; //равенство
        }

        /// <summary>
        /// Возвращает хеш.
        /// </summary>
        /// <param name="x">Объект.</param>
        /// <returns>Если x неравен null , то возвращает хеш типа и года.</returns>
        public int GetHashCode(IDataRequest x)
        {
            // Hash uses only type and year, matching the fields Equals compares. Requests for
            // different applicants therefore collide on purpose.
            return x != null ? (x.TaxType, x.TaxYear).GetHashCode() : 0;
        }
    }
}
