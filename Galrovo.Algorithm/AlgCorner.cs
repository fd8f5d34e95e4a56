/*
 * Locates one corner (knee) point in a scanned profile and writes its coordinates into the
 * ScanResult. Find turns the raw data into points and filters noise. For each interior point it
 * then fits lines to the neighbours before and after it, giving a front and a back angle whose
 * difference is the curve angle. A second pass takes local minima of the curve angle between -145°
 * and -60°, refines each by intersecting two fitted lines, and keeps the sharpest one found within
 * 40 indices of the first. The angles are written onto the Point3D objects in the list itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galrovo.Platform;
using Galrovo.MotionMidware;

namespace Galrovo.Algorithm
{
    /// <summary>
    /// Parameter configuration for Corner Algorithm
    /// </summary>
    public class AlgCornerCfg : AlgCfg
    {
        /// <summary>
        /// recognized position
        /// </summary>
        public RecogPosition recogPosition;
        
        public AlgCornerCfg()
        {
            // Fixes the groove type at construction, so every corner configuration reports
            // GrooveType.Corner without the caller setting it.
            grooveType = GrooveType.Corner;
        }
    }

    /// <summary>
    /// knee point search algorithm processing class
    /// </summary>
    public class AlgCorner : Alg
    {
        /// <summary>
        /// Overwritten on each Find call and used only for the failure message at the end.
        /// </summary>
        private Log myLog;

        public override bool Find(object data, object cfg, ref ScanResult result, RecogPosition recogPos, ref Log log)
        {
            myLog = log;

            // The cast throws if data is not a ConvertData; cfg and recogPos are never read by
            // this method.
            ConvertData cvtData = (ConvertData)data;

            // AnalyzeRadius: half length of a group (mm)
            int analyzeRadius = 5;
            // minNumPoints is both the lower bound on points kept after noise removal and the
            // neighbour limit passed to GetNeighbourPointsByRadius.
            int minNumPoints = 60;
            int minNeighbourNum = 8;
            
            // read valid points
            List<Point3D> validPoints_in = AlgCommon.ConvertData2Points(cvtData);

            // prepare valid points
            // do initialization: remove noise
            List<Point3D> validPoints;
            // Everything after this works on validPoints, the output list, not on validPoints_in.
            AlgCommon.RemoveNoisePoints(validPoints_in, 0, out validPoints, minNumPoints, analyzeRadius, minNeighbourNum, AxisType.Y, -150, 150, true);

            // knee point found
            bool kneeFound = false;

            // list of knee points
            List<Point3D> knees = new List<Point3D>();

            // count of valid points less than minNumPoints, return
            if (validPoints.Count < minNumPoints)
            {
                // The 60-point minimum also guarantees the 10 leading and 10 trailing points
                // skipped below exist, and that i-1 and i+1 stay in range in the knee search.
                return false;
            }

            // num of pre/post points where angle cannot be computed
            int numPrePoints = 10;
            // The first and last 10 points get no angles, because the radius search would run past
            // the list ends there.
            int numPostPoints = 10;

            // set start and end to be analyzed
            int start = numPrePoints;
            // The knee search covers indices start to end-1, for example 10..89 for 100 points.
            int end = validPoints.Count - numPostPoints;

            // opposite point
            AxisSelection axis;
            // pre and post angles have been initialized?
            bool isPreAndPostAnglesInit = false;

            // set angles of pre/post points to 0
            for (int i = 0; i < numPrePoints; i++)
            {
                // Points are reference objects here, so these assignments change the list's own
                // elements and also clear any stale angles.
                validPoints.ElementAt(i).frontAngle = 0;
                validPoints.ElementAt(i).backAngle = 0;
                validPoints.ElementAt(i).curveAngle = 0;
            }
            for (int i = validPoints.Count - numPostPoints; i < validPoints.Count; i++)
            {
                validPoints.ElementAt(i).frontAngle = 0;
                validPoints.ElementAt(i).backAngle = 0;
                validPoints.ElementAt(i).curveAngle = 0;
            }

            // use y axis as default
            axis = AxisSelection.XY;
            // isPreAndPostAnglesInit is false at this point, so each point takes the line-fitting
            // branch at 124.
            for (int i = numPrePoints; i < validPoints.Count - numPostPoints; i++)
            {
                // if pre and post angles are init,
                // compute pre and post angles using neighbour points
                if (isPreAndPostAnglesInit)
                {
                    // use opposite point as center point of orbit
                    Point3D fOppPt;
                    // A direction of -1 looks backward along the list and 1 looks forward; when no
                    // centre point is returned, the previous point's angle is reused and the point
                    // is flagged with hasPointLoss.
                    if (!AlgCommon.GetCenterPointByRadius(validPoints, i, validPoints.ElementAt(i), analyzeRadius, -1, out fOppPt, axis))
                    {
                        validPoints.ElementAt(i).frontAngle = validPoints.ElementAt(i - 1).frontAngle;
                        validPoints.ElementAt(i).hasPointLoss = true;
                    }
                    else
                    {
                        validPoints.ElementAt(i).frontAngle = AlgCommon.GetSlopeByTwoPoints(fOppPt, validPoints.ElementAt(i), axis);
                    }

                    Point3D bOppPt;
                    if (!AlgCommon.GetCenterPointByRadius(validPoints, i, validPoints.ElementAt(i), analyzeRadius, 1, out bOppPt, axis))
                    {
                        validPoints.ElementAt(i).backAngle = validPoints.ElementAt(i - 1).backAngle;
                        validPoints.ElementAt(i).hasPointLoss = true;
                    }
                    else
                    {
                        validPoints.ElementAt(i).backAngle = AlgCommon.GetSlopeByTwoPoints(validPoints.ElementAt(i), bOppPt, axis);
                    }
                }
                else
                {
                    // The front angle comes from a line fitted to the neighbours before point i,
                    // the back angle from those after it.
                    List<Point3D> frontList = AlgCommon.GetNeighbourPointsByRadius(validPoints, i, minNumPoints, analyzeRadius, -1, axis);
                    Line FrontLine;
                    AlgCommon.FitPointsToLine(frontList, 0, frontList.Count - 1, axis, out FrontLine);
                    // A line with a, b and c all zero is treated as a failed fit, so the angle of
                    // point i-1 is carried over.
                    if (FrontLine.b == 0 && FrontLine.a == 0 && FrontLine.c == 0)
                    {
                        validPoints.ElementAt(i).frontAngle = validPoints.ElementAt(i - 1).frontAngle;
                    }
                    else if (FrontLine.b == 0)
                    {
                        // With b equal to 0 the line ax+by+c=0 is vertical, so the angle is set to
                        // 90° instead of dividing by zero.
                        validPoints.ElementAt(i).frontAngle = Math.PI / 2;    
                    }
                    else
                    {
                        // The slope of ax+by+c=0 is -a/b, so Atan gives an angle in (-90°, 90°);
                        // for example a=-1, b=1 gives 45°.
                        validPoints.ElementAt(i).frontAngle = Math.Atan(-FrontLine.a / FrontLine.b);
                    }

                    List<Point3D> backList = AlgCommon.GetNeighbourPointsByRadius(validPoints, i, minNumPoints, analyzeRadius, 1, axis);
                    Line BackLine;
                    AlgCommon.FitPointsToLine(backList, 0, backList.Count - 1, axis, out BackLine);
                    if (BackLine.b == 0 && BackLine.a == 0 && BackLine.c == 0)
                    {
                        validPoints.ElementAt(i).backAngle = validPoints.ElementAt(i - 1).backAngle;
                    }
                    else if (BackLine.b == 0)
                    {
                        validPoints.ElementAt(i).backAngle = Math.PI / 2;
                    }
                    else
                    {
                        validPoints.ElementAt(i).backAngle = Math.Atan(-BackLine.a / BackLine.b);
                    }
                }

                // compute curve angle
                validPoints.ElementAt(i).curveAngle = validPoints.ElementAt(i).backAngle - validPoints.ElementAt(i).frontAngle;
                // slopeAngle is the front angle in degrees, for example π/4 gives 45.
                validPoints.ElementAt(i).slopeAngle = validPoints.ElementAt(i).frontAngle * 180 / Math.PI;
            }

            // max curve angle (deg) of a knee point
            double minAngle = -60;
            // min curve angle (deg) of a knee point
            double maxAngle2 = -145;
            // curve angle (deg) below which the knee point is computed by 2 lines
            double maxAngle3 = -60;
            // Starting both minima at Double.MaxValue lets the first candidate always replace
            // them.
            double minKneeAngle = Double.MaxValue;
            double minCurveAngle = Double.MaxValue;

            int kneeIndex = -1;
            int minCurveIndex = -1;

            // These are the numbers of extra points used on each side of a knee when fitting the
            // two refinement lines.
            int kneeBeginIndex = 40;
            int kneeEndIndex = 40;
            bool hasKnee = false;
            int hasKneeIndex = 0;
            bool hasGroove = false;
            // Candidates more than 40 indices after the first knee can no longer replace it.
            int analyzeRadius1 = 40;
            Point3D kneePoint = new Point3D();
            Point3D kneePoint2 = new Point3D();
            // A fitted intersection farther than this from the candidate point is rejected, and
            // the candidate is skipped.
            double deviationThreshold = 15;
            for (int i = start; i < end; i++)
            {
                // find knee point: local minimum of curve angle within range
                if (validPoints.ElementAt(i).curveAngle < AlgCommon.Angle2Arc(minAngle) && validPoints.ElementAt(i).curveAngle > AlgCommon.Angle2Arc(maxAngle2) && validPoints.ElementAt(i).curveAngle < validPoints.ElementAt(i - 1).curveAngle && validPoints.ElementAt(i).curveAngle < validPoints.ElementAt(i + 1).curveAngle)
                {
                    // pre moves the end of the first fit 15 points back from the candidate, so the
                    // bend itself stays out of that line.
                    int pre = 15;
                    int post = 0;
                    if (validPoints.ElementAt(i).curveAngle < AlgCommon.Angle2Arc(maxAngle3) || validPoints.ElementAt(i).hasPointLoss)
                    {
                        // For a candidate at i=100, line1 gets bounds 45 and 85, and line2 gets
                        // bounds 100 and min(Count-1, 140).
                        int startIndex = Math.Max(0, i - kneeBeginIndex - pre);
                        int startIndex2 = Math.Max(1, i - pre);

                        // fit line 1
                        Line line1 = new Line();
                        AlgCommon.FitPointsToLine(validPoints, startIndex, startIndex2, axis, out line1);

                        // fit line 2
                        int endIndex = Math.Min(validPoints.Count - 1, i + post);
                        int endIndex2 = Math.Min(validPoints.Count - 1, i + post + kneeEndIndex);
                        Line line2 = new Line();
                        AlgCommon.FitPointsToLine(validPoints, endIndex, endIndex2, axis, out line2);

                        hasGroove = true;
                        if (!hasKnee)
                        {
                            hasKnee = true;
                            hasKneeIndex = i;
                        }

                        // find intersection
                        kneePoint = AlgCommon.GetLinesIntersectionPoint(line1, line2, axis);
                        // The intersection must lie within 15 of the measured point before it is
                        // used as the knee; it then takes over that point's index and angles.
                        if (AlgCommon.GetPointsDistance(validPoints.ElementAt(i), kneePoint, axis) < deviationThreshold)
                        {
                            kneePoint.index = i;
                            kneePoint.curveAngle = validPoints.ElementAt(i).curveAngle;
                            kneePoint.slopeAngle = validPoints.ElementAt(i).slopeAngle;
                            kneePoint.kneeType = 3;
                        }
                        else
                        {
                            continue;
                        }
                    }  // 2 lines to get kneepoint
                    else
                    {
                        hasGroove = true;
                        if (!hasKnee)
                        {
                            hasKnee = true;
                            hasKneeIndex = i;
                        }

                        // This point is the list element itself, so setting index and kneeType
                        // also changes the entry in validPoints.
                        kneePoint = validPoints.ElementAt(i); 
                        kneePoint.index = i;
                        kneePoint.kneeType = 2;
                    }   // using the point itself as kneepoint

                    // kneeFound is never set to true, so this exit is not taken.
                    if (kneeFound && hasKnee) 
                    {
                        kneePoint2 = kneePoint;
                        break;
                    }
                    // update kneepoint, min within range after first knee
                    if (hasKnee && kneePoint.curveAngle < minKneeAngle && i < hasKneeIndex + analyzeRadius1)
                    {
                        minKneeAngle = kneePoint.curveAngle;
                        kneeIndex = i;
                        kneePoint2 = kneePoint;
                    }
                }

                if (validPoints.ElementAt(i).curveAngle < minCurveAngle)
                {
                    minCurveAngle = validPoints.ElementAt(i).curveAngle;
                    minCurveIndex = i;
                }
            }

            // kneeIndex becomes 0 or more only through the update at 246, so success requires at
            // least one accepted candidate.
            if (hasGroove && kneeIndex >= 0)
            {
                knees.Add(kneePoint2);
                // Coordinates are narrowed to float, and id records the knee's index in the
                // filtered point list.
                result.recPt.x = (float)kneePoint2.x;
                result.recPt.y = (float)kneePoint2.y;
                result.recPt.z = (float)kneePoint2.z;
                result.recPt.id = kneePoint2.index;
                return true;
            }
            else
            {
                // When no knee was accepted, kneePoint2 is still the empty Point3D created before
                // the search.
                myLog.DBP_Line(" --- cannot find knee point:" + kneePoint2.ToString());
                return false;
            }
        }
    }
}
