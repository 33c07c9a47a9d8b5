using System;
using System.IO.IsolatedStorage;

namespace ImageViewer.Helper
{
    public class AppSetting
    {
        /// <summary>
        /// 每次检查的时间间隔
        /// </summary>
        static int checkUpdateSecondSpan = -1;
        /// <summary>
        /// -1 means nothing has been set in this run; the getter then reads the stored
        /// "checkUpdateTime" and gives 0 when it is absent.
        /// </summary>
        public static int CheckUpdateSecondSpan
        {
            get
            {
                // The stored value is not cached here, so until the setter runs every read goes
                // back to isolated storage.
                if (checkUpdateSecondSpan > -1)
                    return checkUpdateSecondSpan;

                Object valueObject = IsolateKeyValue.Get("checkUpdateTime");
                if (valueObject != null)
                    return (int)valueObject; ;
                return 0;
            }
            set
            {
                checkUpdateSecondSpan = value;
                IsolateKeyValue.Set("checkUpdateTime", value);
            }
        }
    }
}
