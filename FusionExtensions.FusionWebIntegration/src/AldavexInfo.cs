/*
 * Plain data holders for a decoded Aldavex product code: AldavexInfo describes the table and holds
 * an optional Sink and StoveSlot, all filled by AldavexParser.ParseProductCode. The shared
 * SinkDimensions table supplies sink sizes by sink type.
 */
using System;

namespace FusionExtensions.FusionWebIntegration
{
    public class AldavexInfo
    {
        public TableType Type;
        public int Length;
        public int Width;
        public int Height;
        public Sink SelectedSink;
        public bool IsLeftHanded;
        public EdgeProfiles EdgeProfile;
        public bool IsAgainstWall;
        public HolePosition MixerHole;
        public HolePosition ExtraHole;
        public bool IsSurfaceSmooth;
        public bool HasSteelCableBottomValve;
        public StoveSlot SelectedStoveSlot;
        public string SurfacePrint;

        /// <summary>
        /// Indexed by the SinkType value cast to int; column 0 is length, 1 width and 2 height. The
        /// parser uses column 0 to mirror the sink's left position and column 1 to centre it front
        /// to back.
        /// </summary>
        public static int[,] SinkDimensions = new int[,] 
        {
            {0,0,0 },
            {710,400,180},
            {340,400,180},
            {340,500,180},
            {540,400,180},
            {500,340,180},
            {400,340,180},
            {340,400,180},
            {340,500,180},
            {540,400,180},
            {500,385,180},
            {400,385,180},
        };
    }

    public class Sink
    {
        public SinkType Type;
        public int Length;
        public int Width;
        public int Height;
        public double Left;
        public int Front;
        public int Distance;
    }

    public class StoveSlot
    {
        public int Length;
        public int Width;
        public int Left;
        public int Front;
    }
}
