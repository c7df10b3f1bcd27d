/*
 * Builds the text effect section of the editor's property panel for one selected element and
 * applies edits to it. BuildPanel clears the main window's layer stack and fills it with a grid of
 * preset style buttons, a colour picker, and curve and blur slider rows. Each edit handler pushes
 * an undo state, writes the new value into the element's LauncherElementData and re-renders
 * through RenderElement. Preset buttons show a preview bitmap drawn from a modified clone of the
 * element data. Clicking one rebuilds the whole panel so the highlight follows the new style.
 */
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
        /// <summary>
        /// Supplies the layer stack, title, undo stack, selection overlay, settings and current
        /// language that every method here uses.
        /// </summary>
        private readonly MainWindow mainWindow;

        public TextEffectPanel( MainWindow window ) => mainWindow = window;

        /// <summary>
        /// 创建左侧文字特效面板
        /// </summary>
        public void BuildPanel( FrameworkElement element )
        {
            // Only a Border whose Tag holds LauncherElementData is handled; any other element
            // leaves the panel as it was.
            if ( element.Tag is not LauncherElementData data || element is not Border border ) return;
            if ( data.Type == LauncherElementType.Text ) mainWindow.EnterResizeMode( border );
            // Clearing first makes each call a full rebuild rather than an append, which the
            // preset buttons rely on when they call BuildPanel again.
            mainWindow.GetLayerStack().Children.Clear();
            mainWindow.SetPropertyTitle( this.Localize( StringTable.HA() ) );
            WrapPanel styleGrid = new WrapPanel
            {
                Width = 240
            };

            // One button is added per preset, in GetPresets order, and each is highlighted against
            // the element's current style.
            foreach ( ( string style, string name ) in GetPresets() )
            {
                styleGrid.Children.Add( this.CreateStyleButton( border, data, style, name ) );
            }

            mainWindow.GetLayerStack().Children.Add( ControlFactory.CreateSection( this.Localize( StringTable.HA() ), [ ControlFactory.CreateDescription( this.Localize( StringTable.aEf() ) ), styleGrid ] ) );
            // Color changes save an undo state here, before the element is changed.
            mainWindow.GetLayerStack().Children.Add( ControlFactory.CreateSection( this.Localize( StringTable.Hb() ), [ ControlFactory.CreateColorPickerRow( this.Localize( StringTable.Hb() ), data.TextEffectColor ?? StringTable.ajQ(), value => { mainWindow.PushUndoState(); data.TextEffectColor = value; this.Refresh( border, data ); } ) ] ) );
            // The curve range of ±100 matches ComputeCurveRadius, where 100 means a full 360°
            // sweep, and values within ±0.1 give flat text in TryGetCircle. Blur runs from 0 to
            // 40.
            mainWindow.GetLayerStack().Children.Add( ControlFactory.CreateSection( this.Localize( StringTable.aEO() ), 
                [
                    this.CreateSliderRow( this.Localize( StringTable.aEp() ), data.TextEffectCurve, -100, 100, value => { mainWindow.PushUndoState(); data.TextEffectCurve = value; this.Refresh( border, data ); } ),
                    this.CreateSliderRow( this.Localize( StringTable.aEr() ), data.TextBlurRadius, 0, 40, value => { mainWindow.PushUndoState(); data.TextBlurRadius = value; this.Refresh( border, data ); } )
                ] ) );
        }

        /// <summary>
        /// 重绘文本框
        /// </summary>
        private void Refresh( Border border, LauncherElementData data )
        {
            // Callers record the undo state before they change the element.
            RenderElement( border, data );
            // Only text elements refresh the selection overlay after rendering.
            if ( data.Type == LauncherElementType.Text ) mainWindow.UpdateSelectionOverlay( border );
        }

        /// <summary>
        /// 创建滑块与数字输入框组合行
        /// </summary>
        private FrameworkElement CreateSliderRow( string label, double initial, double minimum, double maximum, Action<double> apply )
        {
            // The slider starts at the initial value clamped into its range.
            Slider slider = new Slider
            {
                Minimum = minimum,
                Maximum = maximum,
                Value = Math.Clamp( initial, minimum, maximum ),
                Width = 146,
                VerticalAlignment = VerticalAlignment.Center
            };

            TextBox box = ControlFactory.CreateNumberBox( initial );
            box.Width = 62;
            box.Margin = new Thickness( 8, 0, 0, 0 );

            // The slider and the box both route through this helper. It clamps the value, brings
            // the slider and box in line, and runs apply with the clamped value; for example,
            // typing 150 into the curve box applies 100 and shows 100.
            void ApplyValue( double value )
            {
                double clamped = Math.Clamp( value, minimum, maximum );
                // The slider is assigned only when it differs from the clamped value by more than
                // 0.001.
                if ( Math.Abs( slider.Value - clamped ) > 0.001 ) slider.Value = clamped;
                box.Text = clamped.ToString( StringTable.EW() );
                apply( clamped );
            }

            slider.ValueChanged += ( sender, args ) => ApplyValue( slider.Value );
            // Typed text is applied only when the box loses focus and the text parses as a double
            // under the current culture; text that fails to parse stays shown and nothing is
            // applied.
            box.LostFocus += ( sender, args ) => { if ( double.TryParse( box.Text, out double value ) ) ApplyValue( value ); };
            
            StackPanel stackPanel = new StackPanel
            {
                Margin = new Thickness( 0, 0, 0, 12 )
            };

            stackPanel.Children.Add( ControlFactory.CreateCaption( label ) );
            stackPanel.Children.Add( new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Children =
                {
                    slider, box
                }
            } );

            return stackPanel;
        }

        /// <summary>
        /// 预设排字样式列表
        /// </summary>
        private static IReadOnlyList<( string Style, string Name )> GetPresets()
        {
            // Holds 32 pairs, each a style key stored in TextEffectStyle and a localization key
            // for the button label. The first style key is also the fallback for a null style.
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
        private Button CreateStyleButton( Border border, LauncherElementData data, string style, string nameKey )
        {
            // The preview uses fixed values: the same sample text, a 90×56 size, font size 34, no
            // curve, spacing or blur, and one decoration key. This way the buttons differ only in
            // effect style, and the zero curve means no text circle is built.
            LauncherElementData preview = LauncherElementDataExtensions.CloneElementData( data );
            preview.Text = StringTable.ajW();
            preview.Width = 90;
            preview.Height = 56;
            preview.FontSize = 34;
            preview.TextEffectStyle = style;
            preview.TextEffectCurve = 0;
            preview.TextLetterSpacing = 0;
            preview.TextLineSpacing = 1.2;
            preview.TextDecorationStyle = StringTable.BP();
            preview.TextBlurRadius = 0;

            Button button = new Button
            {
                Width = 108,
                Height = 86,
                Margin = new Thickness( 0, 0, 8, 8 ),
                Background = string.Equals(data.TextEffectStyle ?? StringTable.BP(), style, StringComparison.OrdinalIgnoreCase) ? new SolidColorBrush(Color.FromRgb(65, 49, 115)) : new SolidColorBrush(Color.FromRgb(32, 35, 40)),
                BorderBrush = new SolidColorBrush(Color.FromRgb(83, 91, 108))
            };

            StackPanel stackPanel = new StackPanel();
            stackPanel.Children.Add( CreatePreviewImage( preview ) );
            stackPanel.Children.Add( new TextBlock
            {
                Text = this.Localize( nameKey ),
                Foreground = Brushes.White,
                TextAlignment = TextAlignment.Center,
                FontSize = 11,
                TextWrapping = TextWrapping.Wrap
            } );

            button.Content = stackPanel;
            // After recording undo, setting the style and rendering, the panel is rebuilt so the
            // highlight moves to the chosen preset.
            button.Click += ( sender, args ) => { mainWindow.PushUndoState(); data.TextEffectStyle = style; RenderElement( border, data ); this.BuildPanel( border ); };
            return button;
        }

        /// <summary>
        /// 将文本框对象渲染配置下发
        /// </summary>
        private static void RenderElement( Border border, LauncherElementData data )
        {
            // Image and Icon elements are passed to ElementSynchronizer.ReplaceElement, and every
            // other type goes to BlurEffectApplier.Apply.
            if ( data.Type is LauncherElementType.Image or LauncherElementType.Icon )
                ElementSynchronizer.ReplaceElement( border, data );
            else
                BlurEffectApplier.Apply( border, data );
        }

        /// <summary>
        /// 返回特效本地化语言释义
        /// </summary>
        private string Localize( string key ) => mainWindow.GetAppSettings().A( key, mainWindow.GetCurrentLanguage() );

        /// <summary>
        /// 使用当前特效绘制图片按钮
        /// </summary>
        private static Image CreatePreviewImage( LauncherElementData preview )
        {
            // When the renderer reports that the preview needs no text effects, the preview's
            // style is switched to a fixed table style before drawing.
            if ( !TextEffectRenderer.NeedsTextEffects( preview ) ) preview.TextEffectStyle = StringTable.Hf();
            // The bitmap is scaled uniformly into 86×48 inside the 108×86 button.
            return new Image
            {
                Source = TextEffectRenderer.RenderTextBitmap( preview ),
                Width = 86,
                Height = 48,
                Stretch = Stretch.Uniform
            };
        }
    }
}
