/*
 * Serializable per-user record tying a module ID to a window state and a page ID; the shorter
 * constructors default the state to Normal and every missing ID to -1.
 */
using System;

using ZenreNo.BLL.Utils;

namespace ZenreNo.BLL.UserConfig
{
    [Serializable]
    public sealed class UserModuleSettings
    {
        public int ModuleID;
        public int PageID;
        public WindowStateEnum State;

        public UserModuleSettings(int moduleID, WindowStateEnum state, int wPageID)
        {
            ModuleID = moduleID;
            State = state;
            PageID = wPageID;
        }
        public UserModuleSettings(int moduleID)
            : this(moduleID, WindowStateEnum.Normal, -1)
        { }
        public UserModuleSettings()
            : this(-1, WindowStateEnum.Normal, -1)
        { }
    }
}
