using UnityEngine;
namespace Jalledex
{
    /// <summary>
    /// 渠道 
    /// </summary>
    public class Channel  {

        /// <summary>
        /// 咪咕
        /// </summary>
        public const int ID_MIGU = 2001;

        /// <summary>
        /// 翼支付
        /// </summary>
        public const int ID_EGAME = 2002;

        /// <summary>
        /// These ids are compared with Account.plugin.GetFamilyId(); ID_UNIPAY gates the buy-all
        /// button on the card screen.
        /// </summary>
        public const int ID_MM = 2003;

        /// <summary>
        /// 沃游Unipay
        /// </summary>
        public const int ID_UNIPAY = 2004;
    }
}
