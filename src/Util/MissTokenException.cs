/*
 * Exception type carrying a fixed message for a missing access token.
 */
using System;

namespace ImageViewer.Util
{
    public class MissTokenException:Exception
    {
        public MissTokenException() : base("AccessToken为空！") { }
    }
   
}
