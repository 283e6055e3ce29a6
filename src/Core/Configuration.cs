/*
 * Holds where the document and its images live and the fixed zoom limits; Load must run before the
 * path properties are read, since they stay null until then.
 */
namespace BRADANIX.Core
{
    using System.Resources;
    using System;

    using BRADANIX.Library;

    public class Configuration
    {
        public void Load()
        {
            DocumentPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\cyrozo\\";
            ImagePath = DocumentPath + "Images\\";
            DocumentFile = DocumentPath + "worldmemory.xml";
        }

        public string DocumentPath { get; set; }
        public string ImagePath { get; set; }

        public string DocumentFile { get; set; }

        public float ScaleMin()
        {
            return 0.05f;
        }

        public float ScaleMax()
        {
            return 10.0f;
        }

        public float ScalePitch()
        {
            return 0.1f;
        }
    }
}
