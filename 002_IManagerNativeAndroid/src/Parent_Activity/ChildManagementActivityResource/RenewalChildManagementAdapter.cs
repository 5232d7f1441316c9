/*
 * Supplies MobileChildData rows to a ListView through BaseAdapter. Row views are reused through a
 * ListViewHolder cached in each view's Tag. Each row shows the name, "academy|class", a
 * Korean-format birth date, and either the circle-cropped PictureUri photo or a default picture.
 * Item ids are simply the list positions.
 */
using System;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using IManager_Native.Data;

namespace IManager_Native.Droid.Parent_Activity.ChildManagementActivityResource
{
    public class RenewalChildManagementAdapter : BaseAdapter<MobileChildData>
    {
        ChildManagementActivity childManagementActivity;
        List<MobileChildData> listChildData;
        Bumptech.Glide.RequestManager glideLoadManager;

        public RenewalChildManagementAdapter(ChildManagementActivity childManagementActivity, List<MobileChildData> listChildData, Bumptech.Glide.RequestManager glideLoadManager)
        {
            this.childManagementActivity = childManagementActivity;
            this.listChildData = listChildData;
            this.glideLoadManager = glideLoadManager;
        }

        public override MobileChildData this[int position] => listChildData[position];
        public override int Count => listChildData.Count;

        public override long GetItemId(int position)
        {
            return position;
        }



        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            ListViewHolder holder = null;
            // With no recycled view, the row is inflated once and its child views are cached in a
            // holder, so later reuses skip the FindViewById lookups.
            if (view == null)
            {
                LayoutInflater inflater = LayoutInflater.From(childManagementActivity.BaseContext);
                // Inflated with a null root, so the XML root's layout parameters are not resolved
                // against the list.
                view = inflater.Inflate(Resource.Layout.ChildManagementRenawalItem, null);
                holder = new ListViewHolder();
                holder.Index = position;
                
                holder.ImageViewChildPhoto = view.FindViewById<ImageView>(Resource.Id.ImageViewChildPhoto);
                holder.ImageViewSoloChildPhoto = view.FindViewById<ImageView>(Resource.Id.ImageViewSoloChildPhoto);
                holder.ButtonPhoto = view.FindViewById<Button>(Resource.Id.ButtonPhoto);
                holder.TextViewChildName = view.FindViewById<TextView>(Resource.Id.TextViewChildName);
                holder.TextViewBirthDay = view.FindViewById<TextView>(Resource.Id.TextViewBirthDay);
                holder.TextViewSchool = view.FindViewById<TextView>(Resource.Id.TextViewSchool);

                // The click delegate captures the holder and reads Index at click time; because
                // Index is rewritten on every reuse, the click reports the position the row shows
                // now, not the one it was created for.
                ListViewHolder createdHolder = holder;
                holder.ButtonPhoto.Click += delegate { GetChildPhotoGallery(null, null, createdHolder.Index); };

                view.Tag = holder;

            }
            //아이템 재생성
            else
            {
                // For a reused view, the cached holder comes back from Tag and is pointed at the
                // new position before the fields are refilled.
                holder = view.Tag as ListViewHolder;
                holder.Index = position;
            }

            holder.TextViewChildName.Text = listChildData[position].ChildData.Name;
            holder.TextViewSchool.Text = $"{listChildData[position].ChildData.Academy.Name}|{listChildData[position].ChildData.ClassInfo.Name}";
            holder.TextViewBirthDay.Text = listChildData[position].ChildData.Birth.ToString("yyyy년MM월dd일");
            // Only PictureUri is checked here; unlike the RecyclerView adapter, there is no
            // ImageRealPath branch and no memory-cache skip.
            if (!string.IsNullOrEmpty(listChildData[position].ChildData.PictureUri))
            {
                holder.ImageViewSoloChildPhoto.Visibility = ViewStates.Gone;
                holder.ImageViewChildPhoto.Visibility = ViewStates.Visible;

                
                glideLoadManager.Load(listChildData[position].ChildData.PictureUri)
                    .Apply(Bumptech.Glide.Request.RequestOptions.CircleCropTransform())
                    .Into(holder.ImageViewChildPhoto);
            }
            else
            {
                // With no picture URI, the circular view is hidden and the default picture shows
                // in the solo view.
                holder.ImageViewSoloChildPhoto.Visibility = ViewStates.Visible;
                holder.ImageViewChildPhoto.Visibility = ViewStates.Gone;
                glideLoadManager.Load(Resource.Drawable.default_userpicture).Into(holder.ImageViewSoloChildPhoto);
            }


            return view;
        }

        private void GetChildPhotoGallery(object sender, EventArgs e, int position)
        {
            Android.Util.Log.Debug("", $"Click Position : {position}");
        }

        //리스트뷰 그룹 인덱스하여 get으로 쉽게 가져오고자
        public class ListViewHolder : Java.Lang.Object
        {
            public ImageView ImageViewChildPhoto;
            public ImageView ImageViewSoloChildPhoto;
            public Button ButtonPhoto;
            public TextView TextViewChildName;
            public TextView TextViewBirthDay;
            public TextView TextViewSchool;
            /// <summary>
            /// Stays -1 until GetView assigns the row's position.
            /// </summary>
            public int Index = -1;
        }
    }
}
