using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Launcher;
using LauncherSupport;
using Localization;

namespace LauncherEditor
{
    /// <summary>
    /// 文字特效面板
    /// </summary>
    public sealed class TextEffectPanel
    {
        private readonly MainWindow mainWindow;

        public TextEffectPanel( MainWindow b ) => mainWindow = b;

        /// <summary>
        /// 创建左侧文字特效面板
        /// </summary>
        public void BuildPanel( FrameworkElement b )
        {
            // This only applies to Border elements that carry element data in their Tag; any other
            // element leaves the panel untouched.
            if ( b.Tag is not LauncherElementData d || b is not Border y ) return;
            if ( d.Type == LauncherElementType.Text ) mainWindow.EnterResizeMode( y );
            // The layer stack is cleared first, because BuildPanel runs again after each style
            // click and would otherwise stack duplicate sections.
            mainWindow.GetLayerStack().Children.Clear();
            mainWindow.SetPropertyTitle( this.Localize( StringTable.HA() ) );
            WrapPanel e = new WrapPanel
            {
                Width = 240
            };

            foreach ( ( string style, string name ) in GetPresets() )
            {
                e.Children.Add( this.CreateStyleButton( y, d, style, name ) );
            }

            mainWindow.GetLayerStack().Children.Add( ControlFactory.CreateSection( this.Localize( StringTable.HA() ), [ ControlFactory.CreateDescription( this.Localize( StringTable.aEf() ) ), e ] ) );
            // Color changes save an undo state here, before the element is changed.
            mainWindow.GetLayerStack().Children.Add( ControlFactory.CreateSection( this.Localize( StringTable.Hb() ), [ ControlFactory.CreateColorPickerRow( this.Localize( StringTable.Hb() ), d.TextEffectColor ?? StringTable.ajQ(), n => { mainWindow.PushUndoState(); d.TextEffectColor = n; this.Refresh( y, d ); } ) ] ) );
            mainWindow.GetLayerStack().Children.Add( ControlFactory.CreateSection( this.Localize( StringTable.aEO() ), 
                [
                    this.CreateSliderRow( this.Localize( StringTable.aEp() ), d.TextEffectCurve, -100, 100, n => { mainWindow.PushUndoState(); d.TextEffectCurve = n; this.Refresh( y, d ); } ),
                    this.CreateSliderRow( this.Localize( StringTable.aEr() ), d.TextBlurRadius, 0, 40, n => { mainWindow.PushUndoState(); d.TextBlurRadius = n; this.Refresh( y, d ); } )
                ] ) );
        }

        /// <summary>
        /// 重绘文本框
        /// </summary>
        private void Refresh( Border b, LauncherElementData d )
        {
            // Callers record the undo state before they change the element.
            RenderElement( b, d );
            if ( d.Type == LauncherElementType.Text ) mainWindow.UpdateSelectionOverlay( b );
        }

        /// <summary>
        /// 创建滑块与数字输入框组合行
        /// </summary>
        private FrameworkElement CreateSliderRow( string b, double d, double e, double f, Action<double> g )
        {
            Slider h = new Slider
            {
                Minimum = e,
                Maximum = f,
                Value = Math.Clamp( d, e, f ),
                Width = 146,
                VerticalAlignment = VerticalAlignment.Center
            };

            // The number box starts with the raw value while the slider starts with the clamped
            // one; the two agree again after the first edit.
            TextBox i = ControlFactory.CreateNumberBox( d );
            i.Width = 62;
            i.Margin = new Thickness( 8, 0, 0, 0 );

            void ApplyValue( double value )
            {
                double clamped = Math.Clamp( value, e, f );
                // The slider is assigned only when its value differs by more than 0.001. Otherwise
                // the assignment would fire ValueChanged again and re-enter ApplyValue.
                if ( Math.Abs( h.Value - clamped ) > 0.001 ) h.Value = clamped;
                i.Text = clamped.ToString( StringTable.EW() );
                g( clamped );
            }

            h.ValueChanged += ( j, k ) => ApplyValue( h.Value );
            // Typed text is applied only when focus leaves the box and it parses as a number; text
            // that fails to parse is ignored and the old value stays.
            i.LostFocus += ( j, k ) => { if ( double.TryParse( i.Text, out double value ) ) ApplyValue( value ); };
            
            StackPanel stackPanel = new StackPanel
            {
                Margin = new Thickness( 0, 0, 0, 12 )
            };

            stackPanel.Children.Add( ControlFactory.CreateCaption( b ) );
            stackPanel.Children.Add( new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Children =
                {
                    h, i
                }
            } );

            return stackPanel;
        }

        /// <summary>
        /// 预设排字样式列表
        /// </summary>
        private static IReadOnlyList<( string Style, string Name )> GetPresets()
        {
            // Each entry pairs a style key with a localization key for its label, and the grid
            // shows the buttons in this order.
            return
            [
                ( StringTable.BP(), StringTable.Hd() ),
                ( StringTable.HJ(), StringTable.Hi() ),
                ( StringTable.Hh(), StringTable.HH() ),
                ( StringTable.Hf(), StringTable.HF() ),
                ( StringTable.afv(), StringTable.Hk() ),
                ( StringTable.HM(), StringTable.Hl() ),
                ( StringTable.HO(), StringTable.Hn() ),
                ( StringTable.ajg(), StringTable.aeC() ),
                ( StringTable.aee(), StringTable.aeE() ),
                ( StringTable.cE(), StringTable.aeG() ),
                ( StringTable.ajH(), StringTable.aeh() ),
                ( StringTable.aeK(), StringTable.aej() ),
                ( StringTable.ael(), StringTable.aeL() ),
                ( StringTable.aen(), StringTable.aeN() ),
                ( StringTable.aep(), StringTable.aeP() ),
                ( StringTable.aer(), StringTable.aeR() ),
                ( StringTable.aet(), StringTable.aeT() ),
                ( StringTable.aeV(), StringTable.aeu() ),
                ( StringTable.aeX(), StringTable.aew() ),
                ( StringTable.aeZ(), StringTable.aey() ),
                ( StringTable.aFB(), StringTable.aFa() ),
                ( StringTable.aFD(), StringTable.aFc() ),
                ( StringTable.aFe(), StringTable.aFE() ),
                ( StringTable.ajh(), StringTable.aFf() ),
                ( StringTable.ajI(), StringTable.aFh() ),
                ( StringTable.aFK(), StringTable.aFj() ),
                ( StringTable.aFM(), StringTable.aFl() ),
                ( StringTable.aFO(), StringTable.aFn() ),
                ( StringTable.aFQ(), StringTable.aFp() ),
                ( StringTable.ajV(), StringTable.aFr() ),
                ( StringTable.ajv(), StringTable.aFT() ),
                ( StringTable.aFv(), StringTable.aFV() )
            ];
        }

        /// <summary>
        /// 创建特效样式预览按钮
        /// </summary>
        private Button CreateStyleButton( Border b, LauncherElementData d, string e, string f )
        {
            // Previews work on a clone so that forcing the sample text, size and neutral curve,
            // spacing and blur never changes the element being edited.
            LauncherElementData g = LauncherElementDataExtensions.CloneElementData( d );
            g.Text = StringTable.ajW();
            g.Width = 90;
            g.Height = 56;
            g.FontSize = 34;
            g.TextEffectStyle = e;
            g.TextEffectCurve = 0;
            g.TextLetterSpacing = 0;
            g.TextLineSpacing = 1.2;
            g.TextDecorationStyle = StringTable.BP();
            g.TextBlurRadius = 0;

            Button button = new Button
            {
                Width = 108,
                Height = 86,
                Margin = new Thickness( 0, 0, 8, 8 ),
                Background = string.Equals(d.TextEffectStyle ?? StringTable.BP(), e, StringComparison.OrdinalIgnoreCase) ? new SolidColorBrush(Color.FromRgb(65, 49, 115)) : new SolidColorBrush(Color.FromRgb(32, 35, 40)),
                BorderBrush = new SolidColorBrush(Color.FromRgb(83, 91, 108))
            };

            StackPanel stackPanel = new StackPanel();
            stackPanel.Children.Add( CreatePreviewImage( g ) );
            stackPanel.Children.Add( new TextBlock
            {
                Text = this.Localize( f ),
                Foreground = Brushes.White,
                TextAlignment = TextAlignment.Center,
                FontSize = 11,
                TextWrapping = TextWrapping.Wrap
            } );

            button.Content = stackPanel;
            // The panel is rebuilt after a style is chosen so the highlight moves to the newly
            // selected button.
            button.Click += ( sender, args ) => { mainWindow.PushUndoState(); d.TextEffectStyle = e; RenderElement( b, d ); this.BuildPanel( b ); };
            return button;
        }

        /// <summary>
        /// 将文本框对象渲染配置下发
        /// </summary>
        private static void RenderElement( Border b, LauncherElementData d )
        {
            // Image and icon elements are replaced whole, while every other type only gets its
            // effect re-applied on the existing Border.
            if ( d.Type is LauncherElementType.Image or LauncherElementType.Icon )
                ElementSynchronizer.ReplaceElement( b, d );
            else
                BlurEffectApplier.Apply( b, d );
        }

        /// <summary>
        /// 返回特效本地化语言释义
        /// </summary>
        private string Localize( string b ) => mainWindow.GetAppSettings().A( b, mainWindow.GetCurrentLanguage() );

        /// <summary>
        /// 使用当前特效绘制图片按钮
        /// </summary>
        private static Image CreatePreviewImage( LauncherElementData b )
        {
            // When a style would draw no effect, the preview switches to a fixed preset style so
            // the button does not come out blank. This changes only the clone.
            if ( !TextEffectRenderer.NeedsTextEffects( b ) ) b.TextEffectStyle = StringTable.Hf();
            return new Image
            {
                Source = TextEffectRenderer.RenderTextBitmap( b ),
                Width = 86,
                Height = 48,
                Stretch = Stretch.Uniform
            };
        }
    }
}
