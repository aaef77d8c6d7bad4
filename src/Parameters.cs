/*
 * Holds the one registry through which neurons reach their successors by name.
 */
using System.Collections.Generic;

namespace WindowsFormsApplication1
{
    /// <summary>
    /// 全ニューロンを名前（"階層-番号"）で共有する
    /// </summary>
    public static class Parameters
    {
        public static Dictionary<string, NewlonModel> Newlons;
    }
}
