namespace CommunicationShared
{
    /// <summary>
    /// A delegate prototype used to store raw ch data.
    /// </summary>
    /// <param name="dataType">Data type - ascan_single/ascan_quadro/chart_bscan/chart_thickness.</param>
    /// <param name="dataIndex">Data index.</param>
    /// <param name="header">Data header.</param>
    /// <param name="data">CH data.</param>
    public delegate void DelegateSaveRawData(string dataType, int dataIndex, byte[] header, byte[] data);
}
