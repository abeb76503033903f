namespace FileRecovery.Classes
{
    /// <summary>
    /// A contiguous span of clusters: Length clusters starting at StartCluster.
    /// </summary>
    public class DataRun
    {
        /// <summary>
        /// Длина рана
        /// </summary>
        public uint Length { get; set; }

        /// <summary>
        /// Номер стартового кластера
        /// </summary>
        public uint StartCluster { get; set; }
    }
}
