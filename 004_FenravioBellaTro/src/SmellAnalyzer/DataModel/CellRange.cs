/*
 * Describes a rectangular block of cells by its top-left and lower-right Location, with both
 * corners counted as inside. Containment, width, height and area all follow from that inclusive
 * rule, and Equals, GetHashCode and ToString work from the two corners. The corners are plain
 * settable properties and must be set before any method that reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenravio.Util;

namespace Fenravio.BellaTro.SmellAnalyzer.DataModel
{
    public class CellRange
    {
        private Location _topLeftLocation;
        private Location _lowerRightLocation;

        public Location TopLeftLocation
        {
            get { return _topLeftLocation; }
            set { _topLeftLocation = value; }
        }

        public Location LowerRightLocation
        {
            get { return _lowerRightLocation; }
            set { _lowerRightLocation = value; }
        }

        /// <summary>
        /// Bounds are inclusive on all four sides. Example: for rows 2 to 4 and columns 1 to 3, row
        /// 4 column 3 is inside and row 5 is not.
        /// </summary>
        public bool ContainsCell(Location cellLocation)
        {
            if (cellLocation == null)
                return false;

            if (TopLeftLocation.Column > cellLocation.Column
                || LowerRightLocation.Column < cellLocation.Column
                || TopLeftLocation.Row > cellLocation.Row
                || LowerRightLocation.Row < cellLocation.Row)
                return false;

            return true;
        }

        /// <summary>
        /// Parses each string into a Location and returns true at the first one inside the range; a
        /// null or empty list gives false.
        /// </summary>
        public bool ContainsAnyCell(IList<string> cellLocations)
        {
            if (cellLocations == null || !cellLocations.Any())
                return false;

            return cellLocations.Any(cellLocation => ContainsCell(new Location(cellLocation)));
        }

        public int ComputeArea()
        {
            // Example: width 3 and height 2 give 6.
            return ComputeWidth()*ComputeHeight();
        }

        public int ComputeHeight()
        {
            // Adds 1 because both edges are inside: rows 2 to 4 give 3.
            return LowerRightLocation.Row - TopLeftLocation.Row + 1;
        }

        public int ComputeWidth()
        {
            return LowerRightLocation.Column - TopLeftLocation.Column + 1;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            CellRange other = obj as CellRange;
            if (other == null)
            {
                return false;
            }
            // Two ranges are equal when both pairs of corners are equal by Location.Equals.
            return other.TopLeftLocation.Equals(TopLeftLocation) && other.LowerRightLocation.Equals(LowerRightLocation);
        }

        public override int GetHashCode()
        {
            // Hashes the joined text of both corners.
            return (TopLeftLocation.ToString() + LowerRightLocation).GetHashCode();
        }

        public override string ToString()
        {
            // A single-cell range prints as just its corner; any other range prints as
            // "first:second".
            if (TopLeftLocation.Equals(LowerRightLocation))
                return TopLeftLocation.ToString();

            return string.Format("{0}:{1}", TopLeftLocation, LowerRightLocation);
        }
    }
}
