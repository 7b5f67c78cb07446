/*
 * Makes references to System.ComponentModel.ComponentResourceManager within this assembly use the
 * Act localization manager instead.
 */
using System;

namespace System.ComponentModel
{
    class ComponentResourceManager : Act.Shared.Localization.ComponentResourceManager
    {
        public ComponentResourceManager( Type type )
            : base( type )
        {
        }
    }
}
