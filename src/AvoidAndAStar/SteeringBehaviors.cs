using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace AvoidAndAStar
{
    /// <summary>
    /// Combines the steering forces for one agent, chosen by bit flags; it holds no drawing state.
    /// </summary>
    class SteeringBehaviors //all logical , nothing to be drawn here . 
    {
        /// <summary>
        /// A sphere the agent steers around; tag marks it as near enough to test on the current
        /// Avoid pass.
        /// </summary>
        public class Obstacle
        {
            public BoundingSphere sphere;
            public bool tag;
            public Obstacle(Vector3 center, float radius)
            {
                sphere = new BoundingSphere(center, radius);
                tag = false;
            }
            public Obstacle()
            {
                sphere = new BoundingSphere();
                tag = false;
            }
        }

        SteeringEntity entity;
        float minBoxLength;
       
        SteeringEntity targetEntity;
        SteeringEntity targetEntity2;
        List<Obstacle> obstacles;
        List<SteeringEntity> vehicles;
        Vector3 steeringForce;
        Vector3 destination;
        
        public List<SteeringEntity> Vehicles
        {
            set { vehicles = value; }
        }

        public SteeringEntity TargetEntity
        {
            get { return targetEntity; }
            set { targetEntity = value; }
        }

        public SteeringEntity TargetEntity2
        {
            get { return targetEntity2; }
            set { targetEntity2 = value; }
        }

        public Vector3 Destination
        {
            get { return destination; }
            set { destination = value; }
        }

        public SteeringBehaviors(SteeringEntity agent)
        {
            entity = agent;
            // The look-ahead box for avoidance never gets shorter than the agent's own bounding
            // radius.
            minBoxLength = entity.BoundingSphere.Radius;
            destination = Vector3.Zero;
            obstacles = new List<Obstacle>();

            // The list is built empty; obstacles must be added with AddObstacle before Avoid or
            // Hide have anything to work with.
            ResetObstacles();
        }

        // Given a target Vector3, this behavior returns a steering force which will
        // direct the agent towards the target
        public Vector3 Seek(Vector3 targetPos)
        {
            Vector3 distanceToTarget = targetPos - entity.Position;
            float distance = distanceToTarget.Length();

            // Within 2 units the force is zero, which also keeps Normalize away from a zero-length
            // vector.
            if (distance > 2) //arrive behavior to smoothly come to a stop if we're near the destination
            {
                Vector3 desiredVelocity = Vector3.Normalize(targetPos - entity.Position)
                                         * entity.MaxSpeed;
                return (desiredVelocity - entity.Velocity);
            }
            return Vector3.Zero;
        }

        // This behavior is similar to seek, only the steering force will be in the opposite direction.
        public Vector3 Flee(Vector3 targetPos)
        {
            // If the agent sits exactly on targetPos the difference is zero and Normalize gives
            // NaN.
            Vector3 desiredVelocity = Vector3.Normalize(entity.Position - targetPos) * entity.MaxSpeed;

            return (desiredVelocity - entity.Velocity);
        }

        /// <summary>
        /// Picks the hiding spot nearest the agent, measured by squared distance, and arrives
        /// there; needs TargetEntity set.
        /// </summary>
        public Vector3 Hide()
        {
            float distToClosest = 1000000000;
            Vector3 bestHidingSpot = Vector3.Zero;

            for (int i = 0; i < obstacles.Count; i++)
            {
                Vector3 hidingSpot = GetHidingPosition(obstacles[i].sphere.Center, obstacles[i].sphere.Radius, targetEntity.Position);

                float dist = Vector3.DistanceSquared(hidingSpot, entity.Position);

                if (dist < distToClosest)
                {
                    distToClosest = dist;

                    bestHidingSpot = hidingSpot;
                }
            }

            // With no obstacles the sentinel is unchanged and the agent evades instead; a spot at
            // exactly that squared distance would be treated the same way.
            if (distToClosest == 1000000000)
            {
                return Evade(targetEntity);
            }

            return Arrive(bestHidingSpot);
        }

        /// <summary>
        /// Puts the spot on the far side of the obstacle from the target, 1000 units beyond its
        /// surface; a radius of 50 places it 1050 from the centre.
        /// </summary>
        public Vector3 GetHidingPosition(Vector3 obstaclePosition, float radius, Vector3 target)
        {
            float distanceFromBoundary = 1000;
            float distAway = radius + distanceFromBoundary;
            Vector3 toObstacle = obstaclePosition - target;
            toObstacle.Normalize();
            return (toObstacle * distAway) + obstaclePosition;
        }

        #region COLLISIONS

        public void AddObstacle(Vector3 point, float radius)
        {
            obstacles.Add(new Obstacle(point, radius));
        }

        public void ResetObstacles()
        {
            obstacles.Clear();
        }

        //tag obstacles within a certain dist, if not tagged then they dont' need testing for intersections
        public void TagObstacles(float boxlength)
        {
            for (int i = 0; i < obstacles.Count; i++)
            {
                obstacles[i].tag = false;

                Vector3 to = entity.Position - obstacles[i].sphere.Center;
                float range = boxlength + obstacles[i].sphere.Radius;

                if (to.LengthSquared() < (range * range))
                {
                    obstacles[i].tag = true;
                }
            }
        }
        public Vector3 Avoid()
        {
            // Box length grows with speed, from minBoxLength at rest to twice minBoxLength at
            // MaxSpeed.
            float boxlength = minBoxLength + (entity.Velocity.Length() / entity.MaxSpeed) * minBoxLength;

            TagObstacles(boxlength);

            float distToCollision = float.MaxValue;
            // A zero-centred placeholder; a zero Center below means no obstacle was hit, so an
            // obstacle really at the origin is never avoided.
            Obstacle closestIntersectingObstacle = new Obstacle();

            closestIntersectingObstacle.sphere.Center = Vector3.Zero;
            closestIntersectingObstacle.sphere.Radius = 0;

            for (int i = 0; i < obstacles.Count; i++)
            {
                if (obstacles[i].tag)
                {

                    Matrix matInv = Matrix.Invert(entity.WorldMatrix);
                    Vector3 posToLocal = Vector3.Transform(obstacles[i].sphere.Center, matInv);
                    posToLocal *= entity.UniformScale;
                   

                    // Only obstacles at or ahead of the agent along its local Z are considered.
                    if (posToLocal.Z >= 0)
                    {
                        float expandedRadius = obstacles[i].sphere.Radius + entity.BoundingSphere.Radius;

                        if (Math.Abs(posToLocal.X) < expandedRadius)
                        {
                            float cx = posToLocal.X;
                            float cz = posToLocal.Z;

                            // Intersects the agent's Z axis with the obstacle circle grown by the
                            // agent radius; the check above keeps the square root argument
                            // positive.
                            float sqrtPart = (float)Math.Sqrt(expandedRadius * expandedRadius - cx * cx);
                            if(!float.IsNaN(sqrtPart))
                            {
                                float ip = cz - sqrtPart;  //get the distance. axis z is our distance, along our hitch line to obstacle, take our sphere radius away!! z is distance along height of triangle

                                // A negative near hit means the agent is already inside the grown
                                // circle, so the far intersection is used.
                                if (ip <= 0)
                                {
                                    ip = cz + sqrtPart;
                                }


                                if (ip < distToCollision)
                                {
                                    distToCollision = ip;

                                    closestIntersectingObstacle = obstacles[i];

                                }
                            }


                        }
                    }
                }
            }
            Vector3 steeringForce = Vector3.Zero;

            if (closestIntersectingObstacle.sphere.Center != Vector3.Zero)
            {
                Vector3 dirToObstacle = entity.Position - closestIntersectingObstacle.sphere.Center;
                // Steers sideways, away from the obstacle centre, by keeping only the part of the
                // offset perpendicular to Forward; the result is a unit vector.
                steeringForce = PerpendicularComponent(dirToObstacle, entity.Forward);
                steeringForce.Normalize();
            }

            return steeringForce;
        }

        /// <summary>
        /// unitBasis must already be unit length or the projection is scaled by its length squared.
        /// </summary>
        public static Vector3 ParallelComponent(Vector3 vector, Vector3 unitBasis)
        {
            //projecting our vector!
            float projection = Vector3.Dot(vector, unitBasis);
            return unitBasis * projection;
        }

        public static Vector3 PerpendicularComponent(Vector3 vector, Vector3 unitBasis)
        {
            return vector - ParallelComponent(vector, unitBasis);
        }
        #endregion

        // This behavior is similar to seek, but it attempts to arrive at the target
        // position with a zero velocity
        public Vector3 Arrive(Vector3 targetPos)
        {
            Vector3 toTarget = targetPos - entity.Position;
            const float decelerationTweaker = 500;
            // calculate the distance to the target position
            float dist = toTarget.Length();

            // if dist is > 500, calculate the speed required to reach the target,
            if (dist > 500) // always stop short of the target by 500 
            {
                //given a certain force
                float speed = dist / (decelerationTweaker * 0.3f);

                // make sure the velocity requested does not exceed max speed
                speed = (speed > entity.MaxSpeed) ? entity.MaxSpeed : speed;

                // from here proceed just like Seek except we don't need to normalize 
                // the toTarget vector because we have already gone to the trouble
                // of calculating its length. 
                Vector3 desiredVelocity = toTarget * speed / dist;



                return  desiredVelocity - entity.Velocity;
            }
            return Vector3.Zero;
        }

        // Similar to Seek, but the seek targets position is predicted  
        public Vector3 Pursuit(SteeringEntity evader)
        {
            Vector3 toEvader = evader.Position - entity.Position;

            double relativeHeading = Vector3.Dot(entity.Forward, evader.Forward);

            // When the evader is ahead and heading almost straight at the agent (within about 18
            // degrees), it is chased directly without prediction.
            if (Vector3.Dot(toEvader, entity.Forward) > 0 && (relativeHeading < -0.95))  //acos(0.95)=18 degs
            {
                return Seek(evader.Position);
            }

            // Look-ahead grows with distance and shrinks as the combined speeds rise; e.g. 100
            // units at speeds 8 and 2 gives 10 s.
            float lookAheadTime = toEvader.Length() / (entity.MaxSpeed + evader.Velocity.Length());

            return Seek(evader.Position + evader.Velocity * lookAheadTime);
        }

        // Similar to flee, but the fled targets position is predicted  
        public Vector3 Evade(SteeringEntity pursuer)
        {
            Vector3 toPursuer = pursuer.Position - entity.Position;
            // Pursuers more than 10 units away are ignored and no force is produced.
            float threatRange = 10;

            if (toPursuer.LengthSquared() > threatRange * threatRange)
            {
                return Vector3.Zero;
            }

            float lookAheadTime = toPursuer.Length() / (entity.MaxSpeed + pursuer.Velocity.Length());

            return Flee(pursuer.Position + pursuer.Velocity * lookAheadTime);
            
        }

        // This seemingly complicated behavior attempts to position a vehicle 
        // between two other entities
        public Vector3 Interpose()
        {
            //first we need to figure out where the two agents are going to be at time T in the future. 
            //This is approximated by determining the time taken to reach the midway point at the current time at max speed.
            Vector3 MidPoint = (targetEntity.Position + targetEntity2.Position) / 2.0f;
            float Time = Vector3.Distance(entity.Position, MidPoint) / entity.MaxSpeed;

            Vector3 APos = targetEntity.Position + targetEntity.Velocity * Time;
            Vector3 BPos = targetEntity2.Position + targetEntity2.Velocity * Time;
            MidPoint = (APos + BPos) / 2.0f;

            return Arrive(MidPoint);

        }

        /// <summary>
        /// Avoidance takes priority: any non-zero avoidance force is returned alone, and the other
        /// behaviours are skipped that frame.
        /// </summary>
        public Vector3 Calculate()
        {
            steeringForce = Vector3.Zero;

            if (On(behavior_type.obstacle_avoidance))
            {
                Vector3 obstacleForce = Avoid();
                steeringForce += obstacleForce;
                if (obstacleForce != Vector3.Zero)
                {
                    return steeringForce;
                }
            }
          
            if (On(behavior_type.evade))
            {
                steeringForce += Evade(targetEntity);
            }

            if (On(behavior_type.seek))
            {
                steeringForce += Seek(destination);
            }

            if (On(behavior_type.flee))
            {
                steeringForce += Flee(destination);
            }

            if (On(behavior_type.arrive))
            {
                steeringForce += Arrive(destination);
            }

            if (On(behavior_type.pursuit))
            {
                steeringForce += Pursuit(targetEntity);
            }

            if (On(behavior_type.hide))
            {
                steeringForce += Hide();
            }

            if (On(behavior_type.interpose))
            {
                steeringForce += Interpose();
            }

            return steeringForce;
        }

        #region FLAG STUFF
        /// <summary>
        /// Bit set of active behaviour_type values; each behaviour must keep its own single bit for
        /// On to work.
        /// </summary>
        public behavior_type flags;

        //each behavior has a unique binary value 0,2,4,.. etc so we can test flags against this

        public enum behavior_type
        {
            none = 0x0000,
            seek = 0x0002,
            flee = 0x0004,
            arrive = 0x0008,
            obstacle_avoidance = 0x0020,
            pursuit = 0x0040,
            evade = 0x0080,
            interpose = 0x0200,
            hide = 0x0400,
        }


        //checks if certain steering behaviors behavior on
        public bool On(behavior_type bt)
        {
            // True only when every bit of bt is set, so passing none always returns true.
            return ((flags & bt) == bt);
        }

        // functions to change the state of each behavior
        public void EvadeOn()
        {
            flags = flags | behavior_type.evade;
        }
        public void FleeOn()
        {
            flags = flags | behavior_type.flee;
        }
        public void SeekOn()
        {
            flags = flags | behavior_type.seek;
        }
        public void ArriveOn()
        {
            flags = flags | behavior_type.arrive;
        }
        public void PursuitOn()
        {
            flags = flags | behavior_type.pursuit;
        }
        public void AvoidOn()
        {
            flags = flags | behavior_type.obstacle_avoidance;
        }
        public void HideOn()
        {
            flags = flags | behavior_type.hide;
        }

        public void InterposeOn()
        {
            flags = flags | behavior_type.interpose;
        }
        public void TurnOffAll()
        {
            flags = behavior_type.none;
        }

        public void SeekOff()
        {
            if (On(behavior_type.seek))
            {
                // Checking first makes the XOR clear the bit and never set it.
                flags = flags ^ behavior_type.seek;
            }
        }

        public void ArriveOff()
        {
            if (On(behavior_type.arrive))
            {
                flags = flags ^ behavior_type.arrive;
            }
        }

        public void PursuitOff()
        {
            if (On(behavior_type.pursuit))
            {
                flags = flags ^ behavior_type.pursuit;
            }
        }

        public void AvoidOff()
        {
            if (On(behavior_type.obstacle_avoidance))
            {
                flags = flags ^ behavior_type.obstacle_avoidance;
            }
        }

        #endregion
    }
}
