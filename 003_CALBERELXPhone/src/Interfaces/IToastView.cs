/*
 * Toast contract exposing its Window, AnimationBorder and CreationTimeStamp, flags for
 * transparency, left-position animation and running animation, plus Close.
 */
using System.Windows;
using System.Windows.Controls;
using System;

namespace CALBEREL.XPhone.Interfaces;

public interface IToastView
{
    object DataContext { get; set; }
    bool AnimateLeftPosition { get; set; }
    bool AllowsTransparency { get; set; }
    DateTime CreationTimeStamp { get; }
    bool IsToastAnimationRunning { get; set; }
    Window Window { get; }
    Border AnimationBorder { get; }
    void Close();
}
