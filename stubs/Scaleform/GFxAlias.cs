// Stand-in for Scaleform (Autodesk Scaleform for Unity): makes `GFx.Value` name Scaleform.GFx.Value in every file, as
// the game's scripts that import only `Scaleform` (OptionsPanel, ScaleformCam) write it.
global using GFx = Scaleform.GFx;
