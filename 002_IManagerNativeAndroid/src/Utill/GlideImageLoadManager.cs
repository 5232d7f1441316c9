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

        public bool OnLoadFailed(GlideException p0, Object p1, ITarget p2, bool p3)
        {
            return false;
        }

        public bool OnResourceReady(Object p0, Object p1, ITarget p2, Bumptech.Glide.Load.DataSource p3, bool p4)
        {
            Bitmap bt = ((p0 as Android.Graphics.Drawables.BitmapDrawable).Bitmap) as Android.Graphics.Bitmap;

            switch (Mode)
            {
                case Mode.AddChild:
                    {
                        System.IO.MemoryStream st = new System.IO.MemoryStream();
                        bt.Compress(Bitmap.CompressFormat.Jpeg, 100, st);
                        byte[] a = st.ToArray();
                        string strEncoded = System.Convert.ToBase64String(a);


                        addChildActivity.UpdateString(strEncoded, RealImagePath);
                        break;
                    }
                case Mode.InsertChild:
                    {
                        System.IO.MemoryStream st = new System.IO.MemoryStream();
                        bt.Compress(Bitmap.CompressFormat.Jpeg, 100, st);
                        byte[] a = st.ToArray();
                        string strEncoded = System.Convert.ToBase64String(a);

                        insertChildInfoActivity.UpdateString(strEncoded, RealImagePath);
                        break;
                    }
                case Mode.ChildManager:
                    {
                        System.IO.MemoryStream st = new System.IO.MemoryStream();
                        bt.Compress(Bitmap.CompressFormat.Jpeg, 100, st);
                        byte[] a = st.ToArray();
                        string strEncoded = System.Convert.ToBase64String(a);

                        childManagementActivity.UpdateString(strEncoded, RealImagePath);
                        break;
                    }
            }
           
            return true;
            
        }
    }
}
