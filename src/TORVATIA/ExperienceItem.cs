namespace TORVATIA
{
    /// <summary>
    /// An amount of experience points.
    /// </summary>
    public class ExperienceItem
    {
        public readonly int Experience;

        public ExperienceItem(int experience)
        {
            Experience = experience;
        }
    }
}
