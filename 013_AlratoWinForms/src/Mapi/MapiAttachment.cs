/*
 * Holds one attachment's name, file path and integer position as public fields.
 */
namespace Alrato.WinForms.Mapi
{
    public class MapiAttachment
    {
        public string name;

        public string path;

        public int position;
    }
}
