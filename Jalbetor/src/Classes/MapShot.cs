/*
 * A chart entry for one shot position on a grid, stored through the base entry's x and y values.
 * Every set clamps X and Y into 1..100, so a new shot starts at (1, 1). Equality for both the
 * chart library and IEquatable compares only X and Y, so Velocity and Delay play no part in it.
 * Copy carries over only the coordinates.
 */
using System;
using System.Runtime.Serialization;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Jalbetor.Ogl;
using Jalbetor.Ogl.Compute;
using MikePhil.Charting.Data;
using MikePhil.Charting.Interfaces.Datasets;
using MikePhil.Charting.Util;
using Newtonsoft.Json;

namespace Jalbetor.Classes
{
  [DataContract]
  public class MapShot : MikePhil.Charting.Data.Entry, IEquatable<MapShot>
  {
    public MapShot()
      : base()
    {
      Reset();
    }

    public MapShot(int x, int y) : this()
    {
      X = x;
      Y = y;
    }

    [DataMember]
    public int X { get => (int)GetX(); set => SetX(CoreLibrary.Utils.MathHelper.Clamp(value, 1, 100)); }
    [DataMember]
    public int Y { get => (int)GetY(); set => SetY(CoreLibrary.Utils.MathHelper.Clamp(value, 1, 100)); }

    private int _velocity;
    [DataMember]
    [JsonPropertyAttribute("computed_velocity")]
    public int Velocity { get => _velocity; set => _velocity = CoreLibrary.Utils.MathHelper.Clamp(value, 0, 9999); }

    [DataMember]
    [JsonPropertyAttribute("computed_delay")]
    public int Delay { get; set; }

    /// <summary>
    /// Built from the clamped coordinates, so X = 3 and Y = 12 give "3_12".
    /// </summary>
    public string FolderName { get => X.ToString() + "_" + Y.ToString(); }

    public override Entry Copy()
    {
      return new MapShot(X, Y);
    }

    public override bool EqualTo(Entry e)
    {
      var other = e as MapShot;
      if (other == null)
        return false;
      if (X != other.X)
        return false;
      if (Y != other.Y)
        return false;
      return true;
    }

    public bool Equals(MapShot other)
    {
      return EqualTo(other);
    }

    public override string ToString()
    {
      return "Shot, x: " + X.ToString() + " y: " + Y.ToString();
    }

    public void Reset()
    {
      X = 1;
      Y = 1;
    }
  }
}
