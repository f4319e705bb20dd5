namespace CommunicationShared
{
    /// <summary>
    /// A delegate prototype used to store sorted data.
    /// </summary>
    /// <param name="dataType">Data type [DataType].</param>
    /// <param name="dataIndex">Data index.</param>
    /// <param name="data">Data.</param>
    public delegate void DelegateSaveSortedData(int dataType, int dataIndex, short[] data);
}
