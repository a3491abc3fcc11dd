/*
 * Plain name and folder-path pair; its auto-properties raise no change notifications for bindings.
 */
namespace RalleVan.ViewModels
{
    using Catel.Collections;
    using Catel.Data;
    using Catel.MVVM;
    using RalleVan.Models;

    public class ThumbnailListEntry
    {
        public string name { get; set; }
        public string folderPath { get; set; }
    }
}
