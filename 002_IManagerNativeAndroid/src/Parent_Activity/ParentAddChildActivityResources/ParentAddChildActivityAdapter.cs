/*
 * Fills a RecyclerView in SearchSchoolActivity with Academy entries, showing each name, owner name
 * and phone number alongside fixed director and call icons. Tapping a row's ButtonCheckAll hands
 * that Academy to the activity's UpdateChildInfo.
 */
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Widget;
using Android.Views;
using System;
using CommonData.Data;
using Android.App;

namespace IManager_Native.Droid.Parent_Activity.ParentAddChildActivityResources
{
    public class ParentAddChildActivityAdapter : RecyclerView.Adapter
    {
        public class RecycleViewHolder : RecyclerView.ViewHolder
        {
            public Button ButtonCheck;
            public TextView TextViewSchoolTitle;
            public ImageView ImageViewDirector;
            public ImageView ImageViewPhone;
            public TextView TextViewDirectorName;
            public TextView TextViewPhoneNumber;
            public Button ButtonCheckAll;
            /// <summary>
            /// Per-holder flag that OnBindViewHolder resets to false on every bind, so a recycled
            /// holder never carries the previous item's value.
            /// </summary>
            public bool IsClick = false;

            public RecycleViewHolder(View itemView) : base(itemView)
            {
                ButtonCheck = itemView.FindViewById<Button>(Resource.Id.ButtonCheck);
                TextViewSchoolTitle = itemView.FindViewById<TextView>(Resource.Id.TextViewSchoolTitle);
                ImageViewDirector = itemView.FindViewById<ImageView>(Resource.Id.ImageViewDirector);
                ImageViewPhone = itemView.FindViewById<ImageView>(Resource.Id.ImageViewPhone);
                TextViewDirectorName = itemView.FindViewById<TextView>(Resource.Id.TextViewDicrectorName);
                TextViewPhoneNumber = itemView.FindViewById<TextView>(Resource.Id.TextViewPhoneNumber);
                ButtonCheckAll = itemView.FindViewById<Button>(Resource.Id.ButtonCheckAll);
            }
        }

        public SearchSchoolActivity searchSchoolActivity;
        List<Academy> listSchoolData;

        public ParentAddChildActivityAdapter(SearchSchoolActivity searchSchoolActivity, List<Academy> listSchoolData)
        {
            this.searchSchoolActivity = searchSchoolActivity;
            this.listSchoolData = listSchoolData;
        }

        public override int ItemCount => listSchoolData.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            RecycleViewHolder Holder = holder as RecycleViewHolder;
            // Text comes straight from the Academy at this position: the name, the owner's name
            // and the phone number.
            Holder.TextViewSchoolTitle.Text = listSchoolData[position].Name;
            Holder.TextViewDirectorName.Text = listSchoolData[position].OwnerName;
            Holder.TextViewPhoneNumber.Text = listSchoolData[position].Phone;

            Holder.IsClick = false;

            // Both images are fixed drawables, reloaded through Glide on each bind.
            Bumptech.Glide.Glide.With(searchSchoolActivity).Load(Resource.Drawable.default_directorpicture).Into(Holder.ImageViewDirector);
            Bumptech.Glide.Glide.With(searchSchoolActivity).Load(Resource.Drawable.call_button).Into(Holder.ImageViewPhone);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            LayoutInflater inflater = LayoutInflater.From(parent.Context);
            View v = inflater.Inflate(Resource.Layout.ParentAddChild_item, parent, false);

            RecycleViewHolder viewHolder = new RecycleViewHolder(v);
            // The position is read when the button is pressed, so the Academy passed on is the one
            // the holder currently shows.
            viewHolder.ButtonCheckAll.Click += delegate { UpdateChildInfo(null, null, viewHolder.Position); };
            return viewHolder;
        }

        private void UpdateChildInfo(object sender, EventArgs e, int position)
        {
            searchSchoolActivity.UpdateChildInfo(listSchoolData[position]);
        }
    }
}
