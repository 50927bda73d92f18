using System.Xml;

public class XmlFile : XmlDocument
{
    /// <summary>
    /// 加载文件目录
    /// </summary>
    /// <param name="xmlFile"></param>
    public XmlFile(System.IO.Stream xmlFile)
    {
        XmlResolver = null;
        Load(xmlFile);
    }
    /// <summary>
    /// 加载文件
    /// </summary>
    /// <param name="xmlFile"></param>
    public XmlFile(string xmlFile)
    {
        XmlResolver = null;
        Load(xmlFile);
    }
    /// <summary>
    /// 查找结点
    /// </summary>
    /// <param name="xPath"></param>
    /// <returns></returns>
    public XmlNode FindNode(string xPath)
    {
        XmlNode node = SelectSingleNode(xPath);
        return node;
    }
    /// <summary>
    /// 获取单结点值
    /// </summary>
    /// <param name="xPath"></param>
    /// <returns></returns>
    public string GetNodeValue(string xPath)
    {
        XmlNode node = SelectSingleNode(xPath);
        return node.InnerText;
    }
    /// <summary>
    /// 获取多结点值
    /// </summary>
    /// <param name="xPath"></param>
    /// <returns></returns>
    public XmlNodeList GetNodeList(string xPath)
    {

        XmlNodeList nodes = SelectSingleNode(xPath).ChildNodes;
        return nodes;
    }

}
