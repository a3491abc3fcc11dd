using RalleVan.Common;
using Xunit;

namespace RalleVan.Tests
{
    /// <summary>
    /// The path and error rules the sync jobs rest on: local folders go to the engine in its long
    /// '/' form and come back as Windows paths, and the engine's status codes become texts.
    /// </summary>
    [Collection("LanguageContext")]
    public class PathHelperTests
    {
        [Fact]
        public void LocalPathsMakeTheRoundTripThroughTheEngineForm()
        {
            Assert.Equal("//?/C:/Users/bob/Pictures", PathHelper.GetProperPath(@"C:\Users\bob\Pictures", false));
            Assert.Equal(@"C:\Users\bob\Pictures", PathHelper.GetProperPath("//?/C:/Users/bob/Pictures", true, true));
            // Remote paths stay as they are, and an empty one is the device root.
            Assert.Equal("/storage/emulated/0/DCIM", PathHelper.GetProperPath("/storage/emulated/0/DCIM", false));
            Assert.Equal("/", PathHelper.GetProperPath("", false));
            Assert.Equal(@"Trips\2024\", PathHelper.GetRemainder(@"C:\Pics\", @"C:\Pics\Trips\2024", true));
            Assert.Equal(@"C:\a b\c.jpg", PathHelper.FromLongPath("//?/C:/a b/c.jpg"));
        }

        [Fact]
        public void PickerPathsStartFromTheDriveOrTheListedRoot()
        {
            var drive = new DriveTreeItem(@"C:\", System.IO.DriveType.Fixed, null);
            Assert.Equal(@"C:\Users\bob", new TreeItem("bob", "", new TreeItem("Users", "", drive, 0), 0).GetFullPath());
            var listed = new TreeItem("DCIM", "/storage/emulated/0/DCIM", drive, 3) { IsRoot = true };
            Assert.Equal("/storage/emulated/0/DCIM/Camera", new TreeItem("Camera", "", listed, 3).GetFullPath());
        }

        [Fact]
        public void StatusCodesBecomeTheirTexts()
        {
            TestDictionaries.UseEnglish();
            Assert.Equal("Access denied", PathHelper.ErrorToText(5));
            Assert.Equal("Unknown error 4242", PathHelper.ErrorToText(4242));
        }
    }
}
