/*
 * Two serializable exception types, one for failed reads and one for failed writes; each passes
 * the wrapped exception and the item string unchanged to BizCommandException.
 */
using System;
using Obtato.Seikyu.BizLogic.Commands;
using Unity;

namespace Obtato.Seikyu.Presentation.DataManagement.Common
{
    [Serializable]
    public class DataManagementRegReadException : BizCommandException
    {
        public DataManagementRegReadException(Exception innerExcption, string item)
            : base(innerExcption, item)
        {
        }
    }

    [Serializable]
    public class DataManagementRegWriteException : BizCommandException
    {
        public DataManagementRegWriteException(Exception innerExcption, string item)
            : base(innerExcption, item)
        {
        }
    }
}
