using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Infrastructure.Comparers
{
    /// <summary>
    /// Представляет специализированный компаратор для IRequest.
    /// </summary>
    public class RequestComparer : IEqualityComparer<IDataRequest>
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
            if (x == null || y == null)
            {
                // Null is never equal to anything, including null.
                return false;
            }

            //
            // Допуск: идентификаторы типов, года, приложения (applicant) или плана (plan),
            // или сессии пользователя (userID) неравны.
            //
            if (x.TaxType != y.TaxType || x.TaxYear != y.TaxYear)
            {
                return false;
            }
            else if (x.ApplicantID != y.ApplicantID || x.PlanID != y.PlanID)
            {
                return false;
            }
            else if (!x.UserID.Equals(y.UserID))
            {
                return false;
            }
            else if (!x.FilingID.Equals(y.FilingID))
            {
                return false;
            }

            return true; //равенство
        }

        /// <summary>
        /// Возвращает хеш.
        /// </summary>
        /// <param name="x">Объект.</param>
        /// <returns>Если x неравен null , то возвращает идентификатор операции.</returns>
        public int GetHashCode(IDataRequest x)
        {
            // Hashing on FilingID alone is consistent with Equals, because equal requests always
            // share a FilingID.
            return x != null ? x.FilingID.GetHashCode() : 0;
        }

    }//class
}
