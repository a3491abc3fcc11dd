/*
 * Holds one pair of conflicting files, left and right, together with a Direction, a raw
 * SyncDirection number, an index and a resolution value. Each value is stored by the Catel
 * ModelBase under its registered PropertyData key. Only the three-argument constructor turns the
 * raw sync number into the Directions enum. The parameterless and serialization constructors skip
 * that step, so Direction is not derived from SyncDirection there.
 */
using System;
using Catel.Data;
using DalviFen;

namespace RalleVan.Models
{
    [Serializable]
    public class ConflictPairModel : ModelBase
    {
        /// <summary>
        /// Each PropertyData is the key under which the base class stores one property, so each
        /// getter and setter below must use the matching key and type.
        /// </summary>
        public static readonly PropertyData LeftFileProperty = RegisterProperty("LeftFile", typeof(ConflictFileModel));

        public static readonly PropertyData RightFileProperty = RegisterProperty("RightFile", typeof(ConflictFileModel));

        public static readonly PropertyData DirectionProperty = RegisterProperty("Direction", typeof(Directions));

        public static readonly PropertyData ConflictIndexProperty = RegisterProperty("ConflictIndex", typeof(uint));

        /// <summary>
        /// SyncDirection keeps the raw integer given to the constructor, alongside the Direction
        /// derived from it.
        /// </summary>
        public static readonly PropertyData SyncDirectionProperty = RegisterProperty("SyncDirection", typeof(int), 0);

        public static readonly PropertyData ConflictResolutionProperty = RegisterProperty("ConflictResolution", typeof(ConflictResolution), 0);

        public ConflictPairModel()
        {
        }

        public ConflictPairModel(ConflictFileModel leftFile, ConflictFileModel rightFile, int syncDirection)
        {
            LeftFile = leftFile;
            RightFile = rightFile;
            // Newest is assigned before the switch so that a syncDirection matching none of the
            // cases still yields Newest. For example, any value other than the listed
            // SyncDirections constants or 8 leaves Direction at Newest.
            Direction = Directions.Newest;
            SyncDirection = syncDirection;
            switch(syncDirection)
            {
                case SyncDirections.Newest:
                    Direction = Directions.Newest;
                    break;
                case SyncDirections.Right:
                    Direction = Directions.Right;
                    break;
                case SyncDirections.Left:
                    Direction = Directions.Left;
                    break;
                // A raw value of 8 maps to Skip; this case uses a literal, not a SyncDirections
                // member.
                case 8:
                    Direction = Directions.Skip;
                    break;

            }
        }

        protected ConflictPairModel(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }

        public ConflictFileModel LeftFile
        {
            get { return GetValue<ConflictFileModel>(LeftFileProperty); }
            set { SetValue(LeftFileProperty, value); }
        }

        public ConflictFileModel RightFile
        {
            get { return GetValue<ConflictFileModel>(RightFileProperty); }
            set { SetValue(RightFileProperty, value); }
        }

        public Directions Direction
        {
            get { return GetValue<Directions>(DirectionProperty); }
            set { SetValue(DirectionProperty, value); }
        }

        public uint ConflictIndex
        {
            get { return GetValue<uint>(ConflictIndexProperty); }
            set { SetValue(ConflictIndexProperty, value); }
        }

        public int SyncDirection
        {
            get { return GetValue<int>(SyncDirectionProperty); }
            set { SetValue(SyncDirectionProperty, value); }
        }

        public ConflictResolution ConflictResolution
        {
            get { return GetValue<ConflictResolution>(ConflictResolutionProperty); }
            set { SetValue(ConflictResolutionProperty, value); }
        }

        public enum Directions
        {
            Left, Right, Skip, Newest
        }
    }
}
