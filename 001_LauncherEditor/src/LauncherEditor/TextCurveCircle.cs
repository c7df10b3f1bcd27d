/*
 * Immutable value describing a circle and baseline for curved text.
 */
using System.Windows;
using Microsoft.Win32;

namespace LauncherEditor;

public readonly record struct TextCurveCircle(
    double CenterX,
    double CenterY,
    double Radius,
    double BaselineY);
