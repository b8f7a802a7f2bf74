/*
 * Copies the fill color, stroke color, type and the finished and initialized flags from one tool
 * annotation data object onto another; no other member of the target is written.
 */
using System;
using System.Drawing;
using CALBEREL.GUI.Windows.Controls.ImageViewerAnnotations;

namespace CALBEREL.GUI.Windows.Extensions
{
	internal static class AnnotationDataExtensions
	{
		public static void CopyToolAnnoationDataTo(
			this IToolAnnotationData toolAnnotationData,
			IToolAnnotationData newToolAnnotationData)
		{
			// Rebuilding each color from its four channels drops any known-color name, so a copied
			// Color.Red has the same channels but no longer equals Color.Red.
			newToolAnnotationData.Color = Color.FromArgb((int)toolAnnotationData.Color.A, (int)toolAnnotationData.Color.R, (int)toolAnnotationData.Color.G, (int)toolAnnotationData.Color.B);
			newToolAnnotationData.Finished = toolAnnotationData.Finished;
			newToolAnnotationData.IsInitialized = toolAnnotationData.IsInitialized;
			newToolAnnotationData.Stroke = Color.FromArgb((int)toolAnnotationData.Stroke.A, (int)toolAnnotationData.Stroke.R, (int)toolAnnotationData.Stroke.G, (int)toolAnnotationData.Stroke.B);
			newToolAnnotationData.Type = toolAnnotationData.Type;
		}
	}
}
