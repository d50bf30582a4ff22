/*
 * Colors the background from the current league level and tints every player and the player
 * preview image with one entry from a palette. Init sets both, and ChangePlayerColor cycles
 * through the palette, wrapping to the start.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class ColorController : MonoBehaviour
{
    [SerializeField]
    private int _indexToApply;
    [SerializeField]
    private ColorSet[] _colorSets;
    [SerializeField]
    private Image _backgroundImg;
    [SerializeField]
    private Image _playerImg;
    [SerializeField]
    private Upgradable _league;


    //Color player section
    [SerializeField]
    private PlayerController[] _playerControllers;
    [SerializeField]
    private Color[] _playerColors;
    [SerializeField]
    private bool _applyIndex;

    private int _count;
    private int _currentColorIndex = 1;
   
    public void Init(int numStage, int playerIndex)
    {
        _count = _colorSets.Length;
        // League levels start at 1, so level 1 uses set 0; a level beyond the array length throws.
        SetColor(_league.Level - 1);

        _currentColorIndex = playerIndex;
        ApplyPlayerColor();
    }

    public void SetColor(int index)
    {
        _backgroundImg.color = _colorSets[index].ColorBackground;
    }

    public void SetColor()
    {
        _backgroundImg.color = _colorSets[(_league.Level - 1)].ColorBackground;
    }

    private void OnApplicationQuit()
    {
        SetColor(0);
    }

    private void OnValidate()
    {
        // The inspector toggle works as a button: ticking _applyIndex previews _indexToApply once
        // and unticks itself.
        if (!_applyIndex) return;
        _applyIndex = false;
        SetColor(_indexToApply);
    }

    

    public void ApplyPlayerColor()
    {
        for(int i = 0; i < _playerControllers.Length; i ++)
        {
            _playerControllers[i].SetColor(_playerColors[_currentColorIndex]);
        }
        _playerImg.color = _playerColors[_currentColorIndex];
        

    }

    public void ChangePlayerColor()
    {
        _currentColorIndex++;
        if(_currentColorIndex >= _playerColors.Length)
        {
            _currentColorIndex = 0;
        }
        ApplyPlayerColor();
    }

    public int GetColorChosen()
    {
        return _currentColorIndex;
    }

    /// <summary>
    /// Recolors nothing; ApplyPlayerColor must be called afterwards to show the change.
    /// </summary>
    public void SetColorIndex(int index)
    {
        _currentColorIndex = index;
    }
}

[Serializable]
public class ColorSet
{   
    public Color ColorBackground;
}
