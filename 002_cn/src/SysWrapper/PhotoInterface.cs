/*
 * Public static wrappers, each ending in _W, forward one-to-one to private static hooks. The hooks
 * open the photo library, the photo albums or the camera, with or without editing, or save an
 * image file to the photos album. Callers use only the _W methods, which pass the call straight
 * through.
 */
namespace SysWrapper {
    public class PhotoInterface
    {
        public static void OpenPhotoLibrary_W()
        {
            OpenPhotoLibrary();
        }
        
        public static void OpenPhotoAlbums_W()
        {
            OpenPhotoAlbums();
        }
        
        public static void OpenCamera_W()
        {
            OpenCamera();
        }
        
        public static void OpenPhotoLibrary_allowsEditing_W()
        {
            OpenPhotoLibrary_allowsEditing();
        }
        
        public static void OpenPhotoAlbums_allowsEditing_W()
        {
            OpenPhotoAlbums_allowsEditing();
        }
        
        public static void OpenCamera_allowsEditing_W()
        {
            OpenCamera_allowsEditing();
        }
        
        /// <summary>
        /// The filename is passed on unchanged, with no check for null or empty here.
        /// </summary>
        public static void SaveImageToPhotosAlbum_W(string filename)
        {
            SaveImageToPhotosAlbum (filename);
        }



        private static void OpenPhotoLibrary()
        {
        }

        private static void OpenPhotoAlbums()
        {
        }

        private static void OpenCamera()
        {
        }

        private static void OpenPhotoLibrary_allowsEditing()
        {
        }

        private static void OpenPhotoAlbums_allowsEditing()
        {
        }

        private static void OpenCamera_allowsEditing()
        {
        }
        
        private static void SaveImageToPhotosAlbum(string filename)
        {
        }
    }
}
