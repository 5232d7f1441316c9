/*
 * A view that paints one filled, anti-aliased circle of a given color and diameter, centered in a
 * box whose width and height are passed in at construction rather than taken from its own measured
 * size.
 */
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Text;
using Android.Views;

namespace IManager_Native.Droid.CustomLayout.CustomLayoutUtill
{
    public class CircleViewUtill : View 
    {
        private string colorCode;
        private float size;

        private int parentWidth;
        private int parentHeight;


        private Paint PaintCircle;
        private Canvas imgCanvas;

        public CircleViewUtill(Context context, string colorCode, float size, int parentWidth, int parentHeight) : base(context)
        {
            this.colorCode = colorCode;
            this.size = size;

            this.parentWidth = parentWidth;
            this.parentHeight = parentHeight;

            InitPaint();
        }

        private void InitPaint()
        {
            PaintCircle = new Paint();
            PaintCircle.SetStyle(Paint.Style.FillAndStroke);
            PaintCircle.StrokeWidth = 1;
            // Color.ParseColor throws for a string it cannot parse, so a bad colorCode fails when
            // the view is constructed.
            PaintCircle.Color = new Color(Color.ParseColor(colorCode));
            PaintCircle.AntiAlias = true;
            PaintCircle.StrokeCap = Paint.Cap.Round;

        }


        protected override void OnDraw(Canvas canvas)
        {
            // The centers use integer division and size is the diameter: parentWidth 101,
            // parentHeight 60 and size 40 give center (50, 30) and radius 20.
            base.OnDraw(canvas);

            //원 그림
            canvas.DrawCircle(parentWidth / 2, parentHeight / 2, size / 2, PaintCircle);
            imgCanvas = canvas;
        }
    }
}
