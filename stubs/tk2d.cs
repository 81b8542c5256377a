// Stand-in for 2D Toolkit (tk2d): sprites that keep their sprite id and colour, text meshes that
// keep their text and colour and show the text once committed, and UI items that raise the down,
// up and click events of a touch.
using System;
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
    [SerializeField]
    private int _spriteId;
    [SerializeField]
    private Color _color = new Color(1f, 1f, 1f, 1f);

    public int spriteId
    {
        get { return _spriteId; }
    }

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public void SetSprite(int newSpriteId)
    {
        if (newSpriteId < 0)
        {
            Debug.LogError("tk2dBaseSprite.SetSprite : invalid sprite id " + newSpriteId + " on " + name);
            return;
        }
        _spriteId = newSpriteId;
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
}

/// <summary>
/// Setting text marks the mesh for a rebuild. Commit rebuilds it at once; otherwise the pending text
/// is committed on the next frame, as tk2d's update manager does.
/// </summary>
public class tk2dTextMesh : MonoBehaviour
{
    [SerializeField]
    private string _text = string.Empty;
    [SerializeField]
    private Color _color = new Color(1f, 1f, 1f, 1f);

    private bool needsCommit;

    public string text
    {
        get { return _text; }
        set
        {
            _text = value ?? string.Empty;
            needsCommit = true;
        }
    }

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    /// <summary>
    /// The text the mesh shows: the text of the last commit.
    /// </summary>
    public string CommittedText { get; private set; } = string.Empty;

    public void Commit()
    {
        CommittedText = _text;
        needsCommit = false;
    }

    private void Update()
    {
        if (needsCommit)
        {
            Commit();
        }
    }
}

/// <summary>
/// A touch raises OnDown when it lands on the item, OnUp when it lifts, then OnClick.
/// </summary>
public class tk2dUIItem : MonoBehaviour
{
    public event Action OnDown;
    public event Action OnUp;
    public event Action OnClick;

    public bool IsPressed { get; private set; }

    public void SimulateDown()
    {
        if (!IsPressed)
        {
            IsPressed = true;
            if (OnDown != null) OnDown();
        }
    }

    public void SimulateUp()
    {
        if (IsPressed)
        {
            IsPressed = false;
            if (OnUp != null) OnUp();
        }
    }

    public void SimulateClick()
    {
        SimulateDown();
        SimulateUp();
        if (OnClick != null) OnClick();
    }
}
