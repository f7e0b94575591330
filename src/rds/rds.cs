/*
 * Holds event args that carry a drop result. rdsCreateInstance builds a fresh object of the
 * caller's runtime type through Activator, which needs a public parameterless constructor.
 */
using System;
using System.Collections.Generic;

namespace rds
{
    #region Utility

    public class ResultEventArgs : EventArgs
    {
        public IEnumerable<IRDSObject> Result { get; private set; }

        public ResultEventArgs(IEnumerable<IRDSObject> result)
        {
            this.Result = result;
        }
    }

    public class RDSCreatableObject : RDSObject, IRDSObject, IRDSObjectCreator
    {
        public virtual IRDSObject rdsCreateInstance()
        {
            return (IRDSObject)Activator.CreateInstance(this.GetType());
        }
    }
    #endregion
}
