/*
 * Makes a second LauncherElementData with the same settings as an existing one, as an extension
 * method callable on any element instance. A single static method builds a new object and assigns
 * it, property by property, the values read from the source. Nothing is stored between calls, and
 * the static class holds no state of its own. The copy keeps the source's ElementId, its position
 * and size (X, Y, Width, Height) and its layer settings (LayerIndex, LayerName, IsHidden,
 * IsLocked), so it starts out matching the source in identity, placement and stacking.
 */
using System;

namespace LauncherEditor
{
    /// <summary>
    /// C# only allows extension methods in a non-generic static class declared outside any other
    /// type. Code sees CloneElementData as an instance-style call on LauncherElementData only where
    /// this namespace is in scope, either by a using directive or by living in the same namespace.
    /// </summary>
    public static class LauncherElementDataExtensions
    {
        /// <summary>
        /// Expects a non-null source. Calling an extension method on a null reference does not
        /// throw at the call itself, because the reference is just passed as the argument. The
        /// first property read, source.ElementId, then throws NullReferenceException before any new
        /// object is returned. On success, each call returns a fresh instance distinct from the
        /// source, so replacing one of the copy's properties with a new value leaves the source
        /// unchanged.
        /// </summary>
        public static LauncherElementData CloneElementData(this LauncherElementData source)
        {
            // The object initializer runs the parameterless constructor first, then assigns the
            // listed properties in the order written. Any property of LauncherElementData left out
            // of this list keeps whatever value a newly constructed instance starts with, so a
            // property added to the type must also be added here to be carried into copies. Where
            // a property holds a reference type, the copy is given the same reference, and
            // changing that shared object through either element shows in both. Because ElementId
            // is copied unchanged, a caller that keeps both elements must assign the copy a new id
            // if the two need to be told apart by it.
            return new LauncherElementData
            {
                ElementId = source.ElementId,
                Type = source.Type,
                ImagePath = source.ImagePath,
                ImageFlipHorizontal = source.ImageFlipHorizontal,
                ImageFlipVertical = source.ImageFlipVertical,
                EmbeddedAssetKey = source.EmbeddedAssetKey,
                HoverImagePath = source.HoverImagePath,
                HoverEmbeddedAssetKey = source.HoverEmbeddedAssetKey,
                PressedImagePath = source.PressedImagePath,
                PressedEmbeddedAssetKey = source.PressedEmbeddedAssetKey,
                Text = source.Text,
                Foreground = source.Foreground,
                TextColorMode = source.TextColorMode,
                TextGradientColor = source.TextGradientColor,
                Background = source.Background,
                BackgroundSecondary = source.BackgroundSecondary,
                FrameMode = source.FrameMode,
                FrameFillStyle = source.FrameFillStyle,
                FrameBorderStyle = source.FrameBorderStyle,
                FrameBorderSecondary = source.FrameBorderSecondary,
                FrameMediaKind = source.FrameMediaKind,
                FrameChromaKeyMode = source.FrameChromaKeyMode,
                MediaMuted = source.MediaMuted,
                MediaLoop = source.MediaLoop,
                MediaAutoPlay = source.MediaAutoPlay,
                MediaAutoDetectChroma = source.MediaAutoDetectChroma,
                MediaChromaStrength = source.MediaChromaStrength,
                MediaChromaColor = source.MediaChromaColor,
                MediaOpacity = source.MediaOpacity,
                MediaEdgeFade = source.MediaEdgeFade,
                MediaSpeedRatio = source.MediaSpeedRatio,
                BackgroundOpacity = source.BackgroundOpacity,
                FrameBorderThickness = source.FrameBorderThickness,
                FontFamily = source.FontFamily,
                FontStyleKey = source.FontStyleKey,
                TextAlignment = source.TextAlignment,
                TextDecorationStyle = source.TextDecorationStyle,
                TextCaseMode = source.TextCaseMode,
                TextOpacity = source.TextOpacity,
                TextLetterSpacing = source.TextLetterSpacing,
                TextLineSpacing = source.TextLineSpacing,
                TextEffectStyle = source.TextEffectStyle,
                TextEffectColor = source.TextEffectColor,
                TextMotionStyle = source.TextMotionStyle,
                TextMotionSpeed = source.TextMotionSpeed,
                TextMotionUnit = source.TextMotionUnit,
                TextMotionIntensity = source.TextMotionIntensity,
                TextEffectRoundness = source.TextEffectRoundness,
                TextEffectSpread = source.TextEffectSpread,
                TextEffectOpacity = source.TextEffectOpacity,
                TextEffectCurve = source.TextEffectCurve,
                TextBlurRadius = source.TextBlurRadius,
                UseImageBackground = source.UseImageBackground,
                CornerRadius = source.CornerRadius,
                ButtonVisualSource = source.ButtonVisualSource,
                ButtonShapeKind = source.ButtonShapeKind,
                ButtonFillMode = source.ButtonFillMode,
                ButtonBorderMode = source.ButtonBorderMode,
                ButtonBorderColor = source.ButtonBorderColor,
                ButtonBorderSecondary = source.ButtonBorderSecondary,
                ButtonBorderThickness = source.ButtonBorderThickness,
                ButtonAction = source.ButtonAction,
                ButtonLink = source.ButtonLink,
                ButtonKind = source.ButtonKind,
                ButtonRole = source.ButtonRole,
                ButtonWindowTitle = source.ButtonWindowTitle,
                ButtonWindowContent = source.ButtonWindowContent,
                UpdateLauncherAutomatically = source.UpdateLauncherAutomatically,
                UpdateLauncherWithButton = source.UpdateLauncherWithButton,
                UpdateGameWithButton = source.UpdateGameWithButton,
                UpdateLauncherExecutable = source.UpdateLauncherExecutable,
                ButtonTargetGroup = source.ButtonTargetGroup,
                ButtonTargetState = source.ButtonTargetState,
                ButtonServerIndex = source.ButtonServerIndex,
                UpdateVisibilityMode = source.UpdateVisibilityMode,
                RequireUpdateBeforeAction = source.RequireUpdateBeforeAction,
                ButtonIdleEffect = source.ButtonIdleEffect,
                HoverEffect = source.HoverEffect,
                ClickEffect = source.ClickEffect,
                GroupName = source.GroupName,
                GroupState = source.GroupState,
                IsDefaultGroupState = source.IsDefaultGroupState,
                SelectOptions = source.SelectOptions,
                SettingsLanguageMode = source.SettingsLanguageMode,
                IsChecked = source.IsChecked,
                SoundPath = source.SoundPath,
                SoundEmbeddedAssetKey = source.SoundEmbeddedAssetKey,
                SoundMode = source.SoundMode,
                AutoPlaySound = source.AutoPlaySound,
                LoopSound = source.LoopSound,
                ShowSoundToggle = source.ShowSoundToggle,
                SoundToggleText = source.SoundToggleText,
                Volume = source.Volume,
                WebsiteUrl = source.WebsiteUrl,
                WebsiteMode = source.WebsiteMode,
                ProgressKind = source.ProgressKind,
                ProgressStyle = source.ProgressStyle,
                ProgressColorMode = source.ProgressColorMode,
                ProgressTrackColor = source.ProgressTrackColor,
                ProgressFillColorSecondary = source.ProgressFillColorSecondary,
                ProgressTrackImagePath = source.ProgressTrackImagePath,
                ProgressTrackEmbeddedAssetKey = source.ProgressTrackEmbeddedAssetKey,
                ProgressFillImagePath = source.ProgressFillImagePath,
                ProgressFillEmbeddedAssetKey = source.ProgressFillEmbeddedAssetKey,
                ProgressEffect = source.ProgressEffect,
                ProgressEffectColor = source.ProgressEffectColor,
                ProgressBorderColor = source.ProgressBorderColor,
                ProgressTextColor = source.ProgressTextColor,
                ProgressTextPlacement = source.ProgressTextPlacement,
                ProgressStatusTextAlignment = source.ProgressStatusTextAlignment,
                ProgressPercentAlignment = source.ProgressPercentAlignment,
                ProgressUpdateText = source.ProgressUpdateText,
                ProgressCompletedText = source.ProgressCompletedText,
                ProgressTextOffsetX = source.ProgressTextOffsetX,
                ProgressTextOffsetY = source.ProgressTextOffsetY,
                ProgressShowPercent = source.ProgressShowPercent,
                ProgressShowStatusText = source.ProgressShowStatusText,
                ProgressBorderThickness = source.ProgressBorderThickness,
                ProgressBarHeight = source.ProgressBarHeight,
                FontSize = source.FontSize,
                RotationAngle = source.RotationAngle,
                LayerIndex = source.LayerIndex,
                LayerName = source.LayerName,
                IsHidden = source.IsHidden,
                IsLocked = source.IsLocked,
                IncludeInLauncherExport = source.IncludeInLauncherExport,
                IncludeInSettingsSafeArea = source.IncludeInSettingsSafeArea,
                X = source.X,
                Y = source.Y,
                Width = source.Width,
                Height = source.Height
            };

        }
    }
}
