namespace new_ui_ins
{
    class BELTARIA2010
    {
        /// <summary>
        /// 型号名，也是USB驱动名（网络驱动名再加 "_NET"）
        /// </summary>
        public static string usb_name = "BELTARIA2010";
    }
}
