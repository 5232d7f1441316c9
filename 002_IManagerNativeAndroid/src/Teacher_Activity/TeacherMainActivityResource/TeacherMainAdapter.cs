/*
 * Binds each child of a shared MobileChildData list to a row with a photo, a name and two toggle
 * marks, one for present and one for absent. OnBindViewHolder draws the marks from TodayState and
 * copies them into the holder's flags. The click handlers, attached once in OnCreateViewHolder,
 * flip those flags, write TodayState and IsChecked back into the list and report the whole list to
 * TeacherMainActivity.CheckChild. The two marks exclude each other, and tapping the active one
 * returns the child to UnChecked. The info button passes the row's data as JSON to a dialog
 * activity.
 */
using Android.Content;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using CommonData;
using CommonData.Data;
using IManager_Native.Data;
using IManager_Native.Droid.Teacher_Activity;
using IManager_Native.Droid.DialogActivity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace IManager_Native.Droid.Teacher_Activity.TeacherMainActivityResource
{
    public class TeacherMainAdapter : RecyclerView.Adapter
    {
        TeacherMainActivity teacherMainActivity;
        List<MobileChildData> listChildData;
        Bumptech.Glide.RequestManager imageLoadManager;

        public TeacherMainAdapter(TeacherMainActivity teacherMainActivity, List<MobileChildData> listChildData, RequestManager imageLoadManager)
        {
            this.teacherMainActivity = teacherMainActivity;
            // The list is kept by reference and marks are written into its items, so the caller's
            // list sees every change.
            this.listChildData = listChildData;
            this.imageLoadManager = imageLoadManager;
        }

        /// <summary>
        /// Row count follows the list directly.
        /// </summary>
        public override int ItemCount => listChildData.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            RecycleViewHolder vh = holder as RecycleViewHolder;
            vh.TextViewChildName.Text = listChildData[position].ChildData.Name;

            // The photo comes from PictureUri, cropped to a circle, with the placeholder drawable
            // if loading fails; with no URI the placeholder is shown. The memory cache is skipped
            // in both cases, so each bind loads the image again.
            if (!string.IsNullOrEmpty(listChildData[position].ChildData.PictureUri))
            {
                imageLoadManager.Load(listChildData[position].ChildData.PictureUri).Apply(RequestOptions.CircleCropTransform()).Apply(RequestOptions.ErrorOf(Resource.Drawable.teacher_main_child_photo)).Apply(RequestOptions.SkipMemoryCacheOf(true)).Into(vh.ImageViewChildPhoto);
            }
            else
            {
                imageLoadManager.Load(Resource.Drawable.teacher_main_child_photo).Apply(RequestOptions.SkipMemoryCacheOf(true)).Into(vh.ImageViewChildPhoto);
            }

            // Only UnChecked, NotHere and Checked set the mark images; other states leave them
            // unchanged.
            switch (listChildData[position].ChildData.TodayState)
            {
                case ChildCheckState.UnChecked:
                    imageLoadManager.Load(Resource.Drawable.teacher_unclick).Into(vh.ImageViewCheckChild);
                    imageLoadManager.Load(Resource.Drawable.teacher_unclick).Into(vh.ImageViewNotHereChild);
                    break;

                case ChildCheckState.NotHere:
                    imageLoadManager.Load(Resource.Drawable.teacher_unclick).Into(vh.ImageViewCheckChild);
                    imageLoadManager.Load(Resource.Drawable.teacher_click).Into(vh.ImageViewNotHereChild);
                    break;

                case ChildCheckState.Checked:
                    imageLoadManager.Load(Resource.Drawable.teacher_click).Into(vh.ImageViewCheckChild);
                    imageLoadManager.Load(Resource.Drawable.teacher_unclick).Into(vh.ImageViewNotHereChild);
                    break;
            }

            // The holder flags mirror the state, so the next tap on this row toggles from the
            // state the row shows.
            vh.IsCheckChild = listChildData[position].ChildData.TodayState == ChildCheckState.Checked;
            vh.IsNotHereChild = listChildData[position].ChildData.TodayState == ChildCheckState.NotHere;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            LayoutInflater inflater = LayoutInflater.From(parent.Context);
            View view = inflater.Inflate(Resource.Layout.layout_teacher_main_cell_view, parent, false);
            RecycleViewHolder viewHolder = new RecycleViewHolder(view);

            // Handlers are attached once per holder and read viewHolder.Position at click time, so
            // a recycled holder acts on the row it currently shows.
            viewHolder.ButtonCheckChild.Click += (sender, e) =>
            {
                CheckChild(sender, e, viewHolder);
            };

            viewHolder.ButtonNotHereChild.Click += (sender, e) =>
            {
                CheckNotHereChild(sender, e, viewHolder);
            };

            viewHolder.ButtonChildInfo.Click += (sender, e) =>
            {
                ShowChildInfo(sender, e, viewHolder.Position);
            };
            return viewHolder;
        }

        /// <summary>
        /// The row's MobileChildData is serialized whole and passed as the ChildInfo extra.
        /// </summary>
        void ShowChildInfo(object sender, EventArgs e, int position)
        {
            string childInfo = JsonConvert.SerializeObject(listChildData[position]);
            Intent intent = new Intent(teacherMainActivity.ApplicationContext, typeof(ChildInfoDialogActivity));
            intent.PutExtra("ChildInfo", childInfo);
            teacherMainActivity.StartActivity(intent);
        }

        void CheckNotHereChild(object sender, EventArgs e, RecycleViewHolder viewHolder)
        {
            // Choosing absent always clears the present flag first.
            viewHolder.IsCheckChild = false;

            // If the row is not yet absent, it is marked absent and given IsChecked so it is sent
            // on submit. If it is already absent, it goes back to UnChecked with IsChecked false
            // and is left out of the submit.
            if (!viewHolder.IsNotHereChild)
            {
                viewHolder.IsNotHereChild = true;
                imageLoadManager.Load(Resource.Drawable.teacher_click).Into(viewHolder.ImageViewNotHereChild);
                imageLoadManager.Load(Resource.Drawable.teacher_unclick).Into(viewHolder.ImageViewCheckChild);

                listChildData[viewHolder.Position].ChildData.TodayState = ChildCheckState.NotHere;
                listChildData[viewHolder.Position].IsChecked = true;
                teacherMainActivity.CheckChild(listChildData);
            }
            else if (viewHolder.IsNotHereChild)
            {
                viewHolder.IsNotHereChild = false;
                imageLoadManager.Load(Resource.Drawable.teacher_unclick).Into(viewHolder.ImageViewNotHereChild);
                imageLoadManager.Load(Resource.Drawable.teacher_unclick).Into(viewHolder.ImageViewCheckChild);

                listChildData[viewHolder.Position].ChildData.TodayState = ChildCheckState.UnChecked;
                listChildData[viewHolder.Position].IsChecked = false;
                teacherMainActivity.CheckChild(listChildData);
            }
        }

        void CheckChild(object sender, EventArgs e, RecycleViewHolder viewHolder)
        {
            // Same toggle for present: e.g. tapping present on an absent row makes it Checked, and
            // a second tap makes it UnChecked with IsChecked false.
            viewHolder.IsNotHereChild = false;

            if (!viewHolder.IsCheckChild)
            {
                viewHolder.IsCheckChild = true;
                imageLoadManager.Load(Resource.Drawable.teacher_click).Into(viewHolder.ImageViewCheckChild);
                imageLoadManager.Load(Resource.Drawable.teacher_unclick).Into(viewHolder.ImageViewNotHereChild);

                listChildData[viewHolder.Position].ChildData.TodayState = ChildCheckState.Checked;
                listChildData[viewHolder.Position].IsChecked = true;
                // The activity is told after every change, so its submit button shows whether any
                // row is pending.
                teacherMainActivity.CheckChild(listChildData);
            }
            else if (viewHolder.IsCheckChild)
            {
                viewHolder.IsCheckChild = false;
                imageLoadManager.Load(Resource.Drawable.teacher_unclick).Into(viewHolder.ImageViewCheckChild);
                imageLoadManager.Load(Resource.Drawable.teacher_unclick).Into(viewHolder.ImageViewNotHereChild);
                listChildData[viewHolder.Position].ChildData.TodayState = ChildCheckState.UnChecked;
                listChildData[viewHolder.Position].IsChecked = false;
                teacherMainActivity.CheckChild(listChildData);
            }
        }

        /// <summary>
        /// Holds the row's views plus IsCheckChild and IsNotHereChild, the current mark state that
        /// the click handlers toggle from.
        /// </summary>
        public class RecycleViewHolder : RecyclerView.ViewHolder
        {
            public ImageView ImageViewChildPhoto;
            public TextView TextViewChildName;
            public ImageView ImageViewCheckChild;
            public Button ButtonCheckChild;
            public ImageView ImageViewNotHereChild;
            public Button ButtonNotHereChild;
            public bool IsCheckChild = false;
            public bool IsNotHereChild = false;
            public Button ButtonChildInfo;

            public RecycleViewHolder(View itemView) : base(itemView)
            {
                ImageViewChildPhoto = itemView.FindViewById<ImageView>(Resource.Id.ImageViewChildPhoto);
                TextViewChildName = itemView.FindViewById<TextView>(Resource.Id.TextViewChildName);
                ImageViewCheckChild = itemView.FindViewById<ImageView>(Resource.Id.ImageViewCheckChild);
                ButtonCheckChild = itemView.FindViewById<Button>(Resource.Id.ButtonCheckChild);
                ImageViewNotHereChild = itemView.FindViewById<ImageView>(Resource.Id.ImageViewNotHereChild);
                ButtonNotHereChild = itemView.FindViewById<Button>(Resource.Id.ButtonNotHereChild);
                ButtonChildInfo = ItemView.FindViewById<Button>(Resource.Id.ButtonChildInfo);
            }
        }
    }
}
