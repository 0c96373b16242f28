/*
 * Completes the controller for the vehicle types Create maps to hud_1, following the same steps as
 * the hud_0 controller with its own images. It places the HUD graphic bottom-centre, sets the
 * needle positions from offsets in the loaded description, and moves the speed readout after the
 * base constructor has created it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dragonfly;
using RenviRenContentData;

namespace RenviRen
{
	public class gxControllerType1 : gxController
{
    #region Methods

    #region Constructors

    public gxControllerType1( gxHudDescription hudData, gxVehicle vehicle, xScreen screen )
        : base( vehicle, screen )
    {
        // Cloned so that writing needle positions below leaves the content manager's cached
        // description unchanged.
        gxHudDescription desc = hudData.Clone();
        string hudName = null;
        string hudAssetName = "ui_hud_1";
        string spritesheetName = gxController.GetHUDSpriteName();

        int width = xCore.Settings.BackBufferWidth;
        int height = xCore.Settings.BackBufferHeight;

        Vector2 speedDisplacement = desc.GetSpeedNeedleDisplacement();
        Vector2 gasDisplacement = desc.GetGasNeedleDisplacement();
        Vector2 nosDisplacement = desc.GetNitroNeedleDisplacement();

        // full display
        Vector2 pos = new Vector2( width * 0.5f, height - 5 );

        _hudSprite = xSprite.CreateFromSpritesheet( hudAssetName, spritesheetName, screen.LocalAssets );
        _hudSprite.HorizontalAlignment = xHorizontalAlignment.Center;
        _hudSprite.VerticalAlignment = xVerticalAlignment.Bottom;
        _hudSprite.Layer = 0.85f;
        _hudSprite.Position = pos;

        // middle is the base so calibrate the current position
        // to the middle of the full hud graphic
        Vector2 nPos = pos;
        // Half the graphic's height above its bottom-aligned anchor is its centre, from which the
        // description's offsets are measured; e.g. a 180-pixel graphic at y 475 gives a centre at
        // y 385.
        nPos.Y = pos.Y - _hudSprite.SourceRectangle.Height * 0.5f;
        desc.SpeedNeedlePosition = nPos + speedDisplacement;
        desc.GasNeedlePosition = nPos + gasDisplacement;
        desc.NitroNeedlePosition = nPos + nosDisplacement;

        // needles (3)
        for ( int i = 0; i < 3; i++ )
        {
            // Speed uses its own needle image, and nitro and fuel share the auxiliary one.
            hudName = ( i == 0 ) ? "ui_needle_speed_1" : "ui_needle_aux_1";

            _needleSprites[i] = xSprite.CreateFromSpritesheet( hudName, spritesheetName, screen.LocalAssets );
            _needleSprites[i].HorizontalAlignment = xHorizontalAlignment.Left;
            _needleSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
            _needleSprites[i].Layer = 0.8f;
            _needleSprites[i].Color = Color.Black;
        }

        _needleSprites[0].Position = desc.SpeedNeedlePosition;
        _needleSprites[1].Position = desc.NitroNeedlePosition;
        _needleSprites[2].Position = desc.GasNeedlePosition;

        // Overrides the readout position set by the base constructor.
        _speedSprite.Position = xEntity.TransformForResolution( new Vector2( 400, 440 ) );

        _nitroSpritePosition = xEntity.TransformForResolution( new Vector2( 300, 460 ) );

        setNitroPosition();
    }

    #endregion Constructors
    #endregion Methods
}
}
