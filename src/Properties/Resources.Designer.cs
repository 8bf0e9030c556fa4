namespace milaZa.Properties {
    using System;

    /// <summary>
    /// 알림음 리소스(Resources.resx)에 접근하는 클래스
    /// </summary>
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("milaZa.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.IO.UnmanagedMemoryStream DeliDone => ResourceManager.GetStream("DeliDone");

        internal static global::System.IO.UnmanagedMemoryStream OrdCnel => ResourceManager.GetStream("OrdCnel");

        internal static global::System.IO.UnmanagedMemoryStream OrdDeli => ResourceManager.GetStream("OrdDeli");

        internal static global::System.IO.UnmanagedMemoryStream OrdWrap => ResourceManager.GetStream("OrdWrap");
    }
}
