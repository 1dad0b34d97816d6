/*
 * Holds a pattern's display name, image name, fixed 24-by-24 image size and pattern Type, exposed
 * for image binding through IContextWithBindImage.
 */
using System;
using Quaneren.Core;

namespace Quaneren.MaterialLibrary.Editor.MaterialManagement
{
public class MaterialPanelPatternItem: IContextWithBindImage
{
public MaterialPanelPatternItem(string name, string imageName, Type patternType)
{
Name = name;
ImageName = imageName;
PatternType = patternType;
}

public string Name { get; }
public string ImageName { get; }

public int ImageWidth { get; } = 24;
public int ImageHeight { get; } = 24;

public Type PatternType { get; }

/// <summary>
/// A single static object instance shared by every item.
/// </summary>
public static readonly object SharedWidthGroup = new object();
}
}
