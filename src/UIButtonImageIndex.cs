/// <summary>
/// Button states, as indexes into a UIButtonImagesSwap sprite list.
/// </summary>
public enum UIButtonImageIndex
{
    Normal,
    Highlight,
    Pressed,
    Disabled,
}

/// <summary>
/// Which target image of a UIButtonImagesSwap (and so which sprite list).
/// </summary>
public enum UIButtonImageType
{
    Image1,
    Image2,
    Image3,
}
