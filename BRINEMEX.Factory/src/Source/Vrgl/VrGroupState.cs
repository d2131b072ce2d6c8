/*
 * Models a group's open and closed states, where each transition returns the resulting state for
 * the same Group. A closed state opens into a new open state and stays itself when closed; an open
 * state stays itself when opened, while closing it throws InvalidOperationException.
 */
using System;

namespace BRINEMEX.Factory.Source.Vrgl
{
    internal abstract class VrGroupState
    {
        protected VrGroupState ()
        {
        }

        internal abstract VrGroupState OpenGroup ();
        internal abstract VrGroupState CloseGroup ();

        internal VrBaseGroup Group { get; set; }
    }
    internal class VrClosedGroupState : VrGroupState
    {
        internal VrClosedGroupState ()
        {
        }

        internal override VrGroupState OpenGroup ()
        {
            return new VrOpenGroupState
            {
                Group = this.Group
            };
        }

        internal override VrGroupState CloseGroup ()
        {
            return this;
        }
    }
    internal class VrOpenGroupState : VrGroupState
    {
        internal VrOpenGroupState ()
        {
        }

        internal override VrGroupState OpenGroup ()
        {
            return this;
        }

        internal override VrGroupState CloseGroup ()
        {
            throw new InvalidOperationException();
        }
    }
}
