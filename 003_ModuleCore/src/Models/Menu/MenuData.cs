using System;

namespace Module.Core.Models.Menu
{
    /// <summary>
    /// Where a menu entry navigates (Location) and what it passes there as "data", with that
    /// value's type.
    /// </summary>
    public class MenuData
    {
        public string Location { get; set; }
        public object Data { get; set; }
        public Type DataType { get; set; }
    }
}
