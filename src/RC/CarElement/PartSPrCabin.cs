namespace RC.CarElement
{
    /// <summary>
    /// The cabin, the part the pilot sits in; its roof is held by a joint.
    /// </summary>
    public class PartSPrCabin : Part
    {
        public RoofJoint roofJoint;
    }
}
