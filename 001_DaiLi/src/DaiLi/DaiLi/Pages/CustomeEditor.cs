/*
 * Builds a fixed-size text box from a transparent bordered CustomButton with an Editor layered
 * over it in a RelativeLayout, and fakes placeholder text by swapping the editor's text and colour
 * on focus changes. InitViews must run before InitEvent because the handlers attach to the editor
 * it creates. When nothing was typed, the public editor field holds the placeholder string rather
 * than an empty one.
 */
using System;
using Xamarin.Forms;
using Framework.Controls;

namespace DaiLi.Pages
{
    public class CustomeEditor : ContentView
    {
        RelativeLayout relative;
        public Editor editor;
        public CustomeEditor(double width,double height)
        {
            relative = new RelativeLayout();
           base.HeightRequest =relative.HeightRequest = height;
           base.WidthRequest= relative.WidthRequest = width;
            base.Content = relative;
            InitViews();
            InitEvent();
        }

        private void InitViews()
        {
            CustomButton button = new CustomButton
            {
                WidthRequest = relative.WidthRequest,
                HeightRequest = relative.HeightRequest,
                BorderRadius = 0,
                BorderWidth=0.5,
                BorderColor=Color.Black,
                BackgroundColor=Color.Transparent
            };
            relative.Children.Add(button, Constraint.Constant(0), Constraint.Constant(0),null,null);
            editor = new Editor()
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = relative.HeightRequest,
                WidthRequest = relative.WidthRequest,
                Text="请输入申请理由",
                TextColor=Color.Silver,
                FontSize=15
            };
            // Both children sit at the origin with no size constraints, so they overlap exactly;
            // the editor is added second so it is drawn on top and receives touches.
            relative.Children.Add(editor, Constraint.Constant(0), Constraint.Constant(0), null, null);
        }

        void InitEvent()
        {
            editor.Focused += (object sender, FocusEventArgs e) =>
            {
                if (editor.Text == "请输入申请理由")
                {
                    editor.Text = "";
                    editor.TextColor = Color.Black;
                }
            };
            editor.Unfocused += (object sender, FocusEventArgs e) =>
            {
                if (String.IsNullOrEmpty(editor.Text))
                {
                    editor.Text = "请输入申请理由";
                    editor.TextColor = Color.Silver;
                }
            };

        }
    }
}
