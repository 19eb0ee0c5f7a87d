using UnityEngine;
using CitrusFramework;

/// <summary>
/// 使用标记事件的情况之一
/// 用于信号通知
/// </summary>
public class RefreshFriendIcon : CitrusGameEvent
{

}    
