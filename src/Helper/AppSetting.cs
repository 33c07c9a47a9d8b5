/*
 * Keeps the update-check interval in milliseconds, backed by isolated storage, with an in-memory
 * copy once it has been set.
 */
using System;
using System.IO.IsolatedStorage;

namespace ImageViewer.Helper
{
    public class AppSetting
    {
        /// <summary>
        /// 每次检查的时间间隔
        /// </summary>
        static int checkUpdateMillisecondSpan = -1;
        public static int CheckUpdateMillisecondSpan
        {
            get
            {
                // -1 means not set in this run. The getter never caches what it reads, so storage
                // is read on every get until the setter runs, and an absent key yields 0.
                if (checkUpdateMillisecondSpan > -1)
                    return checkUpdateMillisecondSpan;

                Object valueObject = IsolateKeyValue.Get(Common.Constants.checkUpdateTime);
                if (valueObject != null)
                    return (int)valueObject;
                return 0;
            }
            set
            {
                checkUpdateMillisecondSpan = value;
                IsolateKeyValue.Set(Common.Constants.checkUpdateTime, value);
            }
        }
    }
}
