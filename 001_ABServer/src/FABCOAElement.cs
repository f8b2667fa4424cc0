/*
 * Holds one node of a tree: a name, a group flag and its child nodes.
 */
using System.Collections.Generic;

namespace ABServer
{
    class FABCOAElement
    {
        internal string name;
        internal bool is_group;
        internal List<FABCOAElement> childs;

        public FABCOAElement(string _name, bool _is_group, List<FABCOAElement> _childs)
        {
            name = _name;
            is_group = _is_group;
            // Keeps the caller's list itself, not a copy.
            childs = _childs;
        }
    }
}
