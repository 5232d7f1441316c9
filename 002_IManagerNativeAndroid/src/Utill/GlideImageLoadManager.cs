/*
 * Receives Glide load results and sends the loaded image to one of several activities. The image
 * is sent as a Base64 string of a quality-100 JPEG, together with RealImagePath. Mode, set by the
 * caller before the load, chooses the receiving activity. That activity property must also be set,
 * or the call throws.
 */
using Android.Graphics;
using Android.Widget;
using Bumptech.Glide.Load;
using Bumptech.Glide.Load.Engine;
using Bumptech.Glide.Request.Target;
using IManager_Native.Droid.Parent_Activity;
using IManager_Native.Droid.Teacher_Activity;
using IManager_Native.Droid.Teacher_Activity.TeacherMainActivityResource;
using Java.Lang;

namespace IManager_Native.Droid.Utill
{
    public class GlideImageLoadManager : Object, Bumptech.Glide.Request.IRequestListener
    {
        public ImageView ImageViewTarget { get; set; }
        public Mode Mode { get; set; } = Mode.Default;

        public AddChildActivity addChildActivity { get; set; }
        public InsertChildInfoActivity insertChildInfoActivity { get; set; }
        public ChildManagementActivity childManagementActivity { get; set; }
        public TeacherMainAdapter teacherMainAdapter { get; set; }
        public string RealImagePath { get; set; } = "";

        /// <summary>
        /// Returning false lets Glide carry on with its usual failure handling.
        /// </summary>
        public bool OnLoadFailed(GlideException p0, Object p1, ITarget p2, bool p3)
        {
            return false;
        }

        public bool OnResourceReady(Object p0, Object p1, ITarget p2, Bumptech.Glide.Load.DataSource p3, bool p4)
        {
            // The resource is read as a BitmapDrawable to reach its Bitmap.
            Bitmap bitmap = (p0 as Android.Graphics.Drawables.BitmapDrawable).Bitmap;

            // Mode.Default, or any mode not listed, forwards nothing. The method still returns
            // true.
            switch (Mode)
            {
                case Mode.AddChild:
                    {
                        System.IO.MemoryStream stream = new System.IO.MemoryStream();
                        // The image is re-encoded at maximum JPEG quality whatever its original
                        // format, then turned into Base64 for UpdateString.
                        bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                        byte[] bytes = stream.ToArray();
                        string strEncoded = System.Convert.ToBase64String(bytes);


                        addChildActivity.UpdateString(strEncoded, RealImagePath);
                        break;
                    }
                case Mode.InsertChild:
                    {
                        System.IO.MemoryStream stream = new System.IO.MemoryStream();
                        bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                        byte[] bytes = stream.ToArray();
                        string strEncoded = System.Convert.ToBase64String(bytes);

                        insertChildInfoActivity.UpdateString(strEncoded, RealImagePath);
                        break;
                    }
                case Mode.ChildManager:
                    {
                        System.IO.MemoryStream stream = new System.IO.MemoryStream();
                        bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                        byte[] bytes = stream.ToArray();
                        string strEncoded = System.Convert.ToBase64String(bytes);

                        childManagementActivity.UpdateString(strEncoded, RealImagePath);
                        break;
                    }
            }
           
            // Returning true tells Glide the result was handled, so Glide does not set the image
            // on the request's target itself.
            return true;
            
        }
    }
}
