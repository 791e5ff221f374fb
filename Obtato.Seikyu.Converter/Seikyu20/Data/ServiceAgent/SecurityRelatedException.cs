/*
 * Serializable exception subtype of DataServiceException that carries a message and a wrapped
 * inner exception.
 */
using System;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.ServiceAgent
{
    [Serializable]
    public class SecurityRelatedException : DataServiceException
    {
        /// <summary>
        /// The sole constructor, so callers must supply both values, which go straight to the base.
        /// </summary>
        public SecurityRelatedException(string message, Exception inner) : base(message, inner)
        {
        }

    }
}
