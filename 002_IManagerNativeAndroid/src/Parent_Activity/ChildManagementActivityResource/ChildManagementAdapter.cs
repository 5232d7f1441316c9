/*
 * Binds MobileChildData items to RecyclerView cards for ChildManagementActivity, each showing a
 * photo, name, academy and class, and birth date. Photos load through the shared Glide
 * RequestManager. A local ImageRealPath is preferred, then the child's PictureUri; if neither is
 * set, a default picture goes into a separate image view. Every bind replays a slide animation on
 * the card. The photo button passes the holder's current position and its photo view to the
 * activity's ChangeChildPhoto.
 */
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Bumptech.Glide;
using IManager_Native.Data;
using Bumptech.Glide.Request;

namespace IManager_Native.Droid.Parent_Activity.ChildManagementActivityResource
{
    public class ChildManagementAdapter : RecyclerView.Adapter
    {
        public class RecycleViewHolder : RecyclerView.ViewHolder
        {
            public ImageView ImageViewChildPhoto;
            public ImageView ImageViewSoloChildPhoto;
            public Button ButtonPhoto;
            public TextView TextViewChildName;
            public TextView TextViewBirthDay;
            public TextView TextViewSchool;
            public CardView CardViewParent;

            public RecycleViewHolder(View itemView) : base(itemView)
            {
                ImageViewChildPhoto = itemView.FindViewById<ImageView>(Resource.Id.ImageViewChildPhoto);
                ImageViewSoloChildPhoto = itemView.FindViewById<ImageView>(Resource.Id.ImageViewSoloChildPhoto);
                ButtonPhoto = itemView.FindViewById<Button>(Resource.Id.ButtonPhoto);
                TextViewChildName = itemView.FindViewById<TextView>(Resource.Id.TextViewChildName);
                TextViewBirthDay = itemView.FindViewById<TextView>(Resource.Id.TextViewBirthDay);
                TextViewSchool = itemView.FindViewById<TextView>(Resource.Id.TextViewSchool);
                CardViewParent = itemView.FindViewById<CardView>(Resource.Id.CardViewParent);
            }
        }

        ChildManagementActivity childManagementActivity;
        List<MobileChildData> listChildData;
        RequestManager glideLoadManager;

        public ChildManagementAdapter(ChildManagementActivity childManagementActivity, List<MobileChildData> listChildData, RequestManager glideLoadManager)
        {
            this.childManagementActivity = childManagementActivity;
            this.listChildData = listChildData;
            this.glideLoadManager = glideLoadManager;
        }

        public override int ItemCount => listChildData.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            
            RecycleViewHolder Holder = holder as RecycleViewHolder;

            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();

            // Cancels any Glide load still pending on a recycled holder's image views, so a
            // previous child's photo cannot land on the card being bound now.
            glideLoadManager.Clear(Holder.ImageViewChildPhoto);
            glideLoadManager.Clear(Holder.ImageViewSoloChildPhoto);


            // Checks ImageRealPath first and PictureUri second, treating null and empty alike;
            // both photo branches use the circular view, and only the fallback switches to the
            // solo view.
            if (!string.IsNullOrEmpty(listChildData[position].ImageRealPath))
            {
                Holder.ImageViewSoloChildPhoto.Visibility = ViewStates.Gone;
                Holder.ImageViewChildPhoto.Visibility = ViewStates.Visible;

                // Circle-cropped and kept out of Glide's memory cache, so a photo replaced at the
                // same path is fetched again rather than served from memory.
                glideLoadManager.Load(listChildData[position].ImageRealPath)
                    .Apply(RequestOptions.CircleCropTransform())
                    .Apply(RequestOptions.SkipMemoryCacheOf(true))
                    .Into(Holder.ImageViewChildPhoto);
            }
            else if (!string.IsNullOrEmpty(listChildData[position].ChildData.PictureUri))
            {
                Holder.ImageViewSoloChildPhoto.Visibility = ViewStates.Gone;
                Holder.ImageViewChildPhoto.Visibility = ViewStates.Visible;


                glideLoadManager.Load(listChildData[position].ChildData.PictureUri)
                    .Apply(RequestOptions.CircleCropTransform())
                    .Apply(RequestOptions.SkipMemoryCacheOf(true))
                    .Into(Holder.ImageViewChildPhoto);
            }
            else
            {
                Holder.ImageViewSoloChildPhoto.Visibility = ViewStates.Visible;
                Holder.ImageViewChildPhoto.Visibility = ViewStates.Gone;
                glideLoadManager.Load(Resource.Drawable.default_userpicture).Into(Holder.ImageViewSoloChildPhoto);
            }

            Holder.TextViewChildName.Text = listChildData[position].ChildData.Name;
            // Rendered as "academy|class", for example "Sunny|Rose". Academy and ClassInfo are
            // dereferenced directly, so both must be present.
            Holder.TextViewSchool.Text = $"{listChildData[position].ChildData.Academy.Name}|{listChildData[position].ChildData.ClassInfo.Name}";
            // Korean date pattern: a birth date of 7 March 2015 becomes "2015년03월07일".
            Holder.TextViewBirthDay.Text = listChildData[position].ChildData.Birth.ToString("yyyy년MM월dd일");

            SetAlpha(Holder, position);
        }
        /// <summary>
        /// Despite its name, this plays the translate_left slide animation on the whole card, and
        /// it runs on every bind, including when a card scrolls back into view.
        /// </summary>
        void SetAlpha(RecycleViewHolder targetHolder, int position)
        {
            Android.Views.Animations.Animation slide =
                Android.Views.Animations.AnimationUtils.LoadAnimation(childManagementActivity, Resource.Animation.translate_left);
            targetHolder.CardViewParent.StartAnimation(slide);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            LayoutInflater inflater = LayoutInflater.From(parent.Context);
            View v = inflater.Inflate(Resource.Layout.ChildManagementItem, parent, false);

            RecycleViewHolder viewHolder = new RecycleViewHolder(v);
            // The position is read from the holder when the button is clicked, not captured at
            // creation, so it matches the item the recycled holder currently shows.
            viewHolder.ButtonPhoto.Click += delegate { UpdatePhoto(null, null, viewHolder.Position, viewHolder.ImageViewChildPhoto); };
            return viewHolder;
        }

        private void UpdatePhoto(object sender, EventArgs e, int position, ImageView imageViewChildPhoto)
        {
            Android.Util.Log.Debug("", $"Click Position : {position}");

            childManagementActivity.ChangeChildPhoto(position, imageViewChildPhoto);
        }
    }
}
