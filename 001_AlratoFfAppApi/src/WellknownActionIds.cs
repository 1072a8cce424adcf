/*
 * Fixed GUIDs identifying the export, import and actions menus, matching the Guid ids that actions
 * and action catalogs use.
 */
using System;

namespace Alrato.Ff.App.Api
{
    public static class WellknownActionIds
    {
        public static Guid ExportMenu = new Guid("20A39DF1-AF84-46E3-8438-D13C006C30C7");
        public static Guid ImportMenu = new Guid("2B80B337-080A-4E9F-B83A-AE678AADCB3D");
        public static Guid ActionsMenu = new Guid("670E1424-EE1A-4E74-8A43-CE1F2EF096E1");
    }
}
