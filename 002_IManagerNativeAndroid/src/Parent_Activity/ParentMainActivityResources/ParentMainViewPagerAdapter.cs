/*
 * Builds ViewPager pages for ParentMainActivity, one per child. Each page shows the academy and
 * class, the child's name, today's date, the photo, and today's attendance state with a matching
 * animation or image. The go and not-go buttons open ChangeChildStateDialogActivity for a result,
 * using request codes 3 and 4 and passing the page position. When UserData.IsAldetra is set, the
 * status label instead asks the activity to update the list item directly. View references live in
 * adapter fields that every InstantiateItem overwrites, so UpdateUI must run right after the
 * lookups in the same call.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.Airbnb.Lottie;
using IManager_Native.Data;
using IManager_Native.Droid.DialogActivity;
using IManager_Native.Droid.Parent_Activity.ChildManagementActivityResource;
using IManager_Native.Droid.Utill;
using CommonData;

namespace IManager_Native.Droid.Parent_Activity.ParentMainActivityResources
{
    public class ParentMainViewPagerAdapter : PagerAdapter
    {
        ParentMainActivity parentMainActivity;
        List<MobileChildData> listChild;

        /// <summary>
        /// Taken from the container on every InstantiateItem.
        /// </summary>
        Android.Content.Context context;
        ViewGroup Container;
        View view;

        /// <summary>
        /// These fields hold the views of whichever page InstantiateItem built last; they describe
        /// the right page only during that same call.
        /// </summary>
        RelativeLayout RelativeLayoutChangeStateParent;
        Button ButtonGotoSchool;
        Button ButtonNotGotoSchool;
        RelativeLayout RelativeLayoutGotoSchoolParent;
        RelativeLayout RelativeLayoutNotGotoSchoolParent;
        RelativeLayout RelativeLayoutBottomParent;

        ImageView ImageViewChildPhoto;
        ImageView ImageViewChildPhotoDefault;
        
        TextView TextViewChildNameTitle;
        TextView TextViewSchoolNameTitle;
        LottieAnimationView LottieViewChildState;
        TextView TextViewToday;
        TextView TextViewChildStateMessage;
        RelativeLayout RelativeLayoutUpdateParent;
        TextView TextViewUpdate;

        public ParentMainViewPagerAdapter(ParentMainActivity parentMainActivity, List<MobileChildData> listChild)
        {
            this.parentMainActivity  = parentMainActivity;
            this.listChild = listChild;
        }
        /// <summary>
        /// One page per child in the shared list.
        /// </summary>
        public override int Count => listChild.Count;

        public override bool IsViewFromObject(View view, Java.Lang.Object @object)
        {
            // InstantiateItem returns the page view itself as its key, so a reference comparison
            // identifies the page.
            return view == (@object as View);
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            context = container.Context;
            Container = container;

            // Inflated without attaching, then added to the container explicitly; DestroyItem
            // later removes this same view.
            view = LayoutInflater.From(container.Context).Inflate(Resource.Layout.ParentMainViewPageItem, container, false);
            container.AddView(view);

            RelativeLayoutChangeStateParent = view.FindViewById<RelativeLayout>(Resource.Id.RelativeLayoutChangeStateParent);
            ButtonGotoSchool = view.FindViewById<Button>(Resource.Id.ButtonGotoSchool);
            ButtonNotGotoSchool = view.FindViewById<Button>(Resource.Id.ButtonNotGotoSchool);
            RelativeLayoutGotoSchoolParent = view.FindViewById<RelativeLayout>(Resource.Id.RelativeLayoutGotoSchoolParent);
            RelativeLayoutNotGotoSchoolParent = view.FindViewById<RelativeLayout>(Resource.Id.RelativeLayoutNotGotoSchoolParent);
            RelativeLayoutBottomParent = view.FindViewById<RelativeLayout>(Resource.Id.RelativeLayoutBottomParent);


            TextViewSchoolNameTitle = view.FindViewById<TextView>(Resource.Id.TextViewSchoolNameTitle);
            TextViewChildNameTitle = view.FindViewById<TextView>(Resource.Id.TextViewChildNameTitle);
            LottieViewChildState = view.FindViewById<LottieAnimationView>(Resource.Id.LottieViewChildState);
            TextViewToday = view.FindViewById<TextView>(Resource.Id.TextViewToday);
            TextViewChildStateMessage = view.FindViewById<TextView>(Resource.Id.TextViewChildStateMessage);
            RelativeLayoutUpdateParent = view.FindViewById<RelativeLayout>(Resource.Id.RelativeLayoutUpdateParent);
            TextViewUpdate = view.FindViewById<TextView>(Resource.Id.TextViewUpdate);

            ImageViewChildPhotoDefault = view.FindViewById<ImageView>(Resource.Id.ImageViewChildPhotoDefault);
            ImageViewChildPhoto = view.FindViewById<ImageView>(Resource.Id.ImageViewChildPhoto);
            // Each handler captures its own page's position, so a click acts on that page's child
            // even after other pages have overwritten the view fields.
            ButtonGotoSchool.Click += delegate { ButtonGotoSchool_Click(null, null, position); };
            ButtonNotGotoSchool.Click += delegate { ButtonNotGotoSchool_Click(null, null, position); };
            TextViewUpdate.Tag = position;

            // The label gets a click handler only if UserData.IsAldetra is true when the page is
            // built; pages built while it is false get no handler.
            if (UserData.IsAldetra)
                TextViewUpdate.Click += delegate { UpdateChildState(null, null, position); };


            UpdateUI(position);

            return view;
        }

        private void UpdateChildState(object sender, EventArgs e, int position)
        {
            // Maps today's state to the request sent to the activity. Going sends "TeacherOK".
            // Absent, not enrolled or arrived sends "Default" and clears IsChecked. CHECK_NONE, or
            // any unlisted state, does nothing.
            switch (listChild[position].ChildData.TodayState)
            {
                //출발
                case ChildCheckState.CHECK_GO_SCHOOL:
                    parentMainActivity.UpdateListData(position, "TeacherOK");
                    break;
                //결석
                case ChildCheckState.CHECK_ATTENDANCE:
                case ChildCheckState.CHECK_UNENNROLL_SCHOOL:
                    parentMainActivity.UpdateListData(position, "Default");
                    listChild[position].IsChecked = false;
                    break;
                //등원
                case ChildCheckState.CHECK_ARRIVE_SCHOOL:
                    parentMainActivity.UpdateListData(position, "Default");
                    listChild[position].IsChecked = false;
                    break;
            }
        }

        private void UpdateUI(int position)
        {
            // Academy name and class name on two lines.
            string SchoolName = $"{listChild[position].ChildData.Academy.Name}\n{listChild[position].ChildData.ClassInfo.Name}";

            TextViewSchoolNameTitle.SetTypeface(Android.Graphics.Typeface.Default, Android.Graphics.TypefaceStyle.Normal);
            Android.Text.SpannableString spannableStringTitle = new Android.Text.SpannableString(SchoolName);
            // Bolds only the academy name. With academy "Sunny" (5 characters) and class "Rose",
            // characters 0–4 of "Sunny\nRose" are bold and the class line stays normal.
            // ExclusiveExclusive keeps the span from widening when text is inserted at its edges.
            spannableStringTitle.SetSpan(new Android.Text.Style.StyleSpan(Android.Graphics.TypefaceStyle.Bold)
                , 0, listChild[position].ChildData.Academy.Name.Length, Android.Text.SpanTypes.ExclusiveExclusive);
            TextViewSchoolNameTitle.TextFormatted = spannableStringTitle;
            TextViewSchoolNameTitle.SetText(spannableStringTitle, TextView.BufferType.Spannable);

            TextViewChildNameTitle.Text = listChild[position].ChildData.Name;


            // Today's date in the yyyy년 MM월 dd일 pattern, then a space, the weekday text from
            // ConvertDayOfWeek, and 요일.
            TextViewToday.Text = $"{DateTime.Now.ToString("yyyy년 MM월 dd일")} {Utill.ConvertDayOfWeek.DayOfWeek(DateTime.Now)}요일";


            //출발 상태
            switch (listChild[position].ChildData.TodayState)
            {
                //미응답
                case ChildCheckState.CHECK_NONE:
                    // No answer yet: show the go/not-go buttons, hide the status label, and load a
                    // static bus drawable into the Lottie view through Glide.
                    RelativeLayoutChangeStateParent.Visibility = ViewStates.Visible;
                    RelativeLayoutUpdateParent.Visibility = ViewStates.Gone;
                    TextViewChildStateMessage.Text = $"오늘 우리 아이를 등원 시킬까요?";

                    Bumptech.Glide.Glide.With(parentMainActivity)
                    .Load(Resource.Drawable.bus_having)
                    .Into(LottieViewChildState);
                    break;

                //출발
                case ChildCheckState.CHECK_GO_SCHOOL:
                    // Going: hide the buttons, show the teacher-styled status label, and loop the
                    // Bus.json animation from assets.
                    RelativeLayoutChangeStateParent.Visibility = ViewStates.Gone;
                    RelativeLayoutUpdateParent.Visibility = ViewStates.Visible;
                    RelativeLayoutUpdateParent.SetBackgroundResource(Resource.Drawable.border_check_updateteacher);
                    TextViewChildStateMessage.Text = string.Format("등원 확인을 기다려 주세요");

                    TextViewUpdate.Text = "등원 중..";

                    LottieViewChildState.Loop(true);
                    LottieViewChildState.SetAnimation("Bus.json");
                    LottieViewChildState.PlayAnimation();

                    break;

                //등원
                case ChildCheckState.CHECK_ARRIVE_SCHOOL:
                    // Arrived: same label style as going, but a static schoolbus drawable instead
                    // of an animation.
                    RelativeLayoutChangeStateParent.Visibility = ViewStates.Gone;
                    RelativeLayoutUpdateParent.Visibility = ViewStates.Visible;
                    RelativeLayoutUpdateParent.SetBackgroundResource(Resource.Drawable.border_check_updateteacher);
                    TextViewChildStateMessage.Text = string.Format("아이가 어린이집에 도착하였습니다");

                    TextViewUpdate.Text = "등원 확인";

                    Bumptech.Glide.Glide.With(parentMainActivity)
                    .Load(Resource.Drawable.schoolbus)
                    .Into(LottieViewChildState);
                    break;

                //결석
                case ChildCheckState.CHECK_ATTENDANCE:
                case ChildCheckState.CHECK_UNENNROLL_SCHOOL:
                    // Absent and not enrolled share this branch: manager-styled border and the
                    // looping NothereChild.json animation. An unlisted state leaves these views as
                    // inflated.
                    RelativeLayoutChangeStateParent.Visibility = ViewStates.Gone;
                    RelativeLayoutUpdateParent.Visibility = ViewStates.Visible;
                    RelativeLayoutUpdateParent.SetBackgroundResource(Resource.Drawable.border_check_updatemanager);
                    TextViewChildStateMessage.Text = string.Format("아이를 결석처리 하였습니다");

                    TextViewUpdate.Text = "결석";

                    LottieViewChildState.Loop(true);
                    LottieViewChildState.SetAnimation("NothereChild.json");
                    LottieViewChildState.PlayAnimation();

                    break;
            }


            //강제 이미지 재생
            Bumptech.Glide.Glide.With(parentMainActivity).Clear(ImageViewChildPhoto);
            // Together with the Clear above, this drops any pending load on both photo views
            // before one is chosen, so a late earlier request cannot overwrite the new image.
            Bumptech.Glide.Glide.With(parentMainActivity).Clear(ImageViewChildPhotoDefault);
            if (!string.IsNullOrEmpty(listChild[position].ChildData.PictureUri))
            {
                ImageViewChildPhotoDefault.Visibility = ViewStates.Gone;
                ImageViewChildPhoto.Visibility = ViewStates.Visible;

                // Skipping Glide's memory cache makes the current PictureUri load again rather
                // than come from memory.
                Bumptech.Glide.Glide.With(parentMainActivity)
                    .Load(listChild[position].ChildData.PictureUri)
                    .Apply(Bumptech.Glide.Request.RequestOptions.CircleCropTransform())
                    .Apply(Bumptech.Glide.Request.RequestOptions.SkipMemoryCacheOf(true))
                    .Into(ImageViewChildPhoto);
            }
            else
            {
                ImageViewChildPhotoDefault.Visibility = ViewStates.Visible;
                ImageViewChildPhoto.Visibility = ViewStates.Gone;
                Bumptech.Glide.Glide.With(parentMainActivity).Load(Resource.Drawable.default_userpicture).Into(ImageViewChildPhotoDefault);
            }
        }

        //그날 조퇴 아니면 결석하는 경우
        private void ButtonNotGotoSchool_Click(object sender, EventArgs e, int position)
        {
            //팝업 띄워서 아이 하원 API 호출
            Android.Content.Intent NewActivityIntent = new Android.Content.Intent(parentMainActivity,
                typeof(ChangeChildStateDialogActivity));

            // The dialog displays these strings and returns ViewPagerPosition on OK; request code
            // 4 lets the activity tell this absent choice from the go-to-school choice, which uses
            // 3.
            NewActivityIntent.PutExtra("Title", "아이결석");
            NewActivityIntent.PutExtra("Message", "아이를 결석처리 할까요?");
            NewActivityIntent.PutExtra("ViewPagerPosition", position);

            parentMainActivity.StartActivityForResult(NewActivityIntent, 4);
        }

        //그날 원에 갈경우
        private void ButtonGotoSchool_Click(object sender, EventArgs e, int position)
        {
            //팝업 띄워서 아이 등원 API 호출
            Android.Content.Intent NewActivityIntent = new Android.Content.Intent(parentMainActivity,
                typeof(ChangeChildStateDialogActivity));
            NewActivityIntent.PutExtra("Title", "아이등원");
            NewActivityIntent.PutExtra("Message", "아이를 어린이집으로 보낼까요?");
            NewActivityIntent.PutExtra("ViewPagerPosition", position);

            // Request code 3 marks the go-to-school confirmation; choosing Cancel in the dialog
            // returns no data.
            parentMainActivity.StartActivityForResult(NewActivityIntent, 3);
        }

        public override float GetPageWidth(int position)
        {
            // Each page takes 90% of the pager width, leaving part of the neighbouring page
            // visible.
            return 0.9f;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object obj)
        {
            // Removes the view that InstantiateItem added; obj is that view because
            // InstantiateItem returned it as the key.
            container.RemoveView(obj as View);
        }
    }
}
