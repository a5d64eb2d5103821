using UnityEngine;

namespace ZentaTo.Mutual
{
    //用来计算条件值
    public interface ICmdCond
    {
        //条件目标
        bool isTrigger(Transform obj);
    }

}
