// Stand-in of the game server's chest ("宝箱") tasks over the hall connection (the same socket carries the room): one
// task per player. New → opened (processing) → a hand at a time → finished → claimed (the award added to the player's
// chips, then a new task); the console's "expire" ends a task early (then a new task).
using System.Runtime.CompilerServices;

namespace GameServer;

public class ChestTask
{
    public const int New = 0, Processing = 1, Finished = 2, Expired = 3;
    public string Id;
    public int State;
    public int Hands;
}

public class ChestService
{
    /// <summary>Hands to play for a task, and its award (chips, 悟性).</summary>
    public static int HandsPerTask = 3, Award = 500;
    static int s_NextId = 1;
    static readonly ConditionalWeakTable<Account, ChestTask> s_Tasks = new();

    readonly Session m_Session;

    public ChestService(Session session)
    {
        m_Session = session;
        session.On("<c_Chest_Support>", _ => { session.Send("<s_Chest_Support>", "1"); SendTask(session); });
        session.On("<c_Chest_Open_Task>", Open);
        session.On("<c_Chest_Receive_Award>", Claim);
    }

    /// <summary>The player's task (a new one when it has none).</summary>
    public static ChestTask TaskOf(Account account)
    {
        if (!s_Tasks.TryGetValue(account, out var task) || task.State == ChestTask.Expired)
        {
            task = new ChestTask { Id = "chest" + s_NextId++ };
            s_Tasks.AddOrUpdate(account, task);
        }
        return task;
    }

    static string Progress(ChestTask t) => $"{t.Hands}/{HandsPerTask}";

    static string Hint(ChestTask t) => t.State switch
    {
        ChestTask.New => $"新的宝箱任务：点击宝箱开启，完成{HandsPerTask}局可领取{Award}悟性",
        ChestTask.Processing => $"再玩{HandsPerTask - t.Hands}局就能打开宝箱",
        ChestTask.Finished => $"任务完成，点击宝箱领取{Award}悟性",
        _ => "宝箱任务已过期",
    };

    /// <summary>&lt;s_Chest_TaskInfo&gt;: id, hint, description, state, progress, award type (0 money).</summary>
    static void SendTask(Session s)
    {
        if (s.Account == null) return;
        var t = TaskOf(s.Account);
        s.Send("<s_Chest_TaskInfo>", t.Id, Hint(t), $"完成{HandsPerTask}局对局", t.State, Progress(t), 0);
    }

    void Open(List<string> f)
    {
        if (m_Session.Account == null) return;
        var t = TaskOf(m_Session.Account);
        if (t.Id != f.ElementAtOrDefault(0) || t.State != ChestTask.New) { SendTask(m_Session); return; }
        t.State = ChestTask.Processing;
        m_Session.Send("<s_Chest_Open_Task>", t.Id, Hint(t));
        m_Session.Send("<s_Chest_Task_Progress>", t.Id, Hint(t), t.State, Progress(t));
    }

    void Claim(List<string> f)
    {
        if (m_Session.Account == null) return;
        var t = TaskOf(m_Session.Account);
        if (t.Id != f.ElementAtOrDefault(0) || t.State != ChestTask.Finished) { SendTask(m_Session); return; }
        m_Session.Account.Chip += Award;     // the chips the room shows
        m_Session.Send("<s_Chest_Receive_Award>", t.Id, $"恭喜获得{Award}悟性", 0, Award);
        t.State = ChestTask.Expired;    // done: the next TaskOf makes a new task
        SendTask(m_Session);
    }

    /// <summary>Table hook: a hand of the player's ended; an opened task counts it.</summary>
    public static void HandPlayed(Session s)
    {
        lock (Server.StateLock)
        {
            if (s.Account == null || !s_Tasks.TryGetValue(s.Account, out var t) || t.State != ChestTask.Processing) return;
            if (++t.Hands >= HandsPerTask) t.State = ChestTask.Finished;
            s.Send("<s_Chest_Task_Progress>", t.Id, Hint(t), t.State, Progress(t));
        }
    }

    /// <summary>Console "expire": the player's task ends unclaimed; a new one follows.</summary>
    public static void Expire(Session s)
    {
        if (s.Account == null) return;
        var t = TaskOf(s.Account);
        t.State = ChestTask.Expired;
        s.Send("<s_Chest_Task_Expired>", t.Id, Hint(t));
        SendTask(s);
    }
}
