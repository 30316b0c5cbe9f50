using BriveMex.DataModel;

namespace BriveMex.DataModel.Models
{
  /// <summary>
  /// gets or sets the coordinates of a unit in relation to its floorplan 
  /// </summary>;
  public struct Coordinates
  {
    public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }

    /// <summary>
    /// Value type: assigning or passing it copies all three values.
    /// </summary>
    public Coordinates(double x, double y, double z)
    {
      this.X = x;
      this.Y = y;
      this.Z = z;
    }
  }
}
