/*
 * Sets the alpha of the Image on the same GameObject to fixed levels between 0 and 1 in steps of
 * 0.1. Each OpacityN method passes N percent to SetColor, so Opacity70 sets an alpha of 0.7.
 */
using UnityEngine;
using UnityEngine.UI;

using Assets.scripts.Kernel.Common;

public class DiffButton : JigsawBehaviour
{
    private void Opacity100()
    {
        SetColor(1f);
    }

    private void Opacity90()
    {
        SetColor(0.9f);
    }

    private void Opacity80()
    {
        SetColor(0.8f);
    }

    private void Opacity70()
    {
        SetColor(0.7f);
    }

    private void Opacity60()
    {
        SetColor(0.6f);
    }

    private void Opacity50()
    {
        SetColor(0.5f);
    }

    private void Opacity40()
    {
        SetColor(0.4f);
    }

    private void Opacity30()
    {
        SetColor(0.3f);
    }

    private void Opacity20()
    {
        SetColor(0.2f);
    }


    private void Opacity10()
    {
        SetColor(0.1f);
    }


    private void Opacity0()
    {
        SetColor(0f);
    }

    private void SetColor(float Alpha)
    {
        // Color is a struct, so a copy is edited and assigned back; red, green and blue stay as
        // they were.
        Color c = GetComponent<Image>().color;
        c.a = Alpha;
        GetComponent<Image>().color = c;
    }
}
