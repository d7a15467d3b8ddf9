using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// A classe que representa uma máquina de estados.
/// </summary>
public class TStateMachine
{
    /// <summary>
    /// Quando chamada, deve iniciar a máquina de estados. A função deve retornar uma IEnumerable onde o tipo genérico deve ser <see cref="TPlayerStateHistory"/>
    /// </summary>
    public delegate IEnumerable<TPlayerStateHistory> TInitializationCallback();

    public TInitializationCallback InitializationCallback; // A função que será chamada para inicializar a máquina de estados.
    private IEnumerator<TPlayerStateHistory> currentState; // O estado atual da máquina.
    private IEnumerator<TPlayerStateHistory> nextState; // O próximo estado da máquina.
    private readonly Stack<TPlayerStateHistory> history; // O histórico da máquina.
    private bool isRunning; // Se a máquina ainda está rodando.

    public string Name { get; } // O nome da máquina de estados.

    public bool EnableLog { get; set; } // Se é para mostrar o log da máquina de estados no console.

    /// <summary>
    /// O estado atual da máquina.
    /// </summary>
    public TPlayerStateHistory Current { get => history.Peek(); }

    public string method;

    public TPositionState positionState;

    public THit hit;

    public bool isDucking;

    public TJumpDirection direction;

    public bool left;

    public TAttackType attack;

    public bool isBreaker;

    /// <summary>
    /// Se a máquina terminou de rodar de forma inesperada já que ela já deveria ter terminado.
    /// </summary>
    public bool EndedUnexpectedly { get; private set; }

    /// <summary>
    /// Cria uma instância de <see cref="TStateMachine"/>
    /// </summary>
    /// <param name="callback">A função que a máquina deve chamar para inicializar.</param>
    /// <param name="name">O nome da instância.</param>
    /// <param name="enableLog">Se é para mostrar o log da máquina de estados no console.</param>
    public TStateMachine(TInitializationCallback callback, string name, bool enableLog = false)
    {
        // The callback runs here, but the enumerator is not advanced until the first Update, so
        // Current has no value yet.
        Name = name;
        InitializationCallback = callback;
        EnableLog = enableLog;
        // Only the enumerator is created; no state code runs until MoveNext is called.
        currentState = InitializationCallback().GetEnumerator();
        nextState = null;
        history = new Stack<TPlayerStateHistory>();
        isRunning = false;
    }

    /// <summary>
    /// Muda o estado atual da máquina.
    /// </summary>
    /// <param name="next">O próximo estado a ser executado.</param>
    public void ChangeState(IEnumerable<TPlayerStateHistory> next, string method)
    {
        this.method = method;

        // The new change still overwrites the queued one after Break reports it, so only the last
        // request in a frame is run.
        if (nextState != null) this.Break(true, $"Tentando mudar de estado já com outro na fila. {nextState}, {next}");
        nextState = next.GetEnumerator();
    }

    /// <summary>
    /// Muda o estado pelo nome; os argumentos do estado (um bool, uma direção ou {hit, isDucking})
    /// ficam nos mesmos campos que as outras sobrecargas preenchem.
    /// </summary>
    public void ChangeState(IEnumerable<TPlayerStateHistory> next, string name, object arguments = null)
    {
        switch (arguments)
        {
            case bool left:                        ChangeState(next, name, left); break;
            case TJumpDirection direction:         ChangeState(next, name, direction); break;
            case object[] { Length: 2 } hitAndDuck: ChangeState(next, name, (THit)hitAndDuck[0], (bool)hitAndDuck[1]); break;
            default:                               ChangeState(next, name); break;
        }
    }

    public void ChangeState(IEnumerable<TPlayerStateHistory> next, string method, TPositionState positionState)
    {
        this.method = method;
        this.positionState = positionState;

        if (nextState != null) this.Break(true, $"Tentando mudar de estado já com outro na fila. {nextState}, {next}");
        nextState = next.GetEnumerator();
    }

    public void ChangeState(IEnumerable<TPlayerStateHistory> next, string method, THit hit, bool isDucking = false)
    {
        this.method = method;
        this.hit = hit;
        this.isDucking = isDucking;

        if (nextState != null) this.Break(true, $"Tentando mudar de estado já com outro na fila. {nextState}, {next}");
        nextState = next.GetEnumerator();
    }

    public void ChangeState(IEnumerable<TPlayerStateHistory> next, string method, TJumpDirection direction)
    {
        this.method = method;
        this.direction = direction;

        if (nextState != null) this.Break(true, $"Tentando mudar de estado já com outro na fila. {nextState}, {next}");
        nextState = next.GetEnumerator();
    }

    public void ChangeState(IEnumerable<TPlayerStateHistory> next, string method, bool left)
    {
        this.method = method;
        this.left = left;

        if (nextState != null) this.Break(true, $"Tentando mudar de estado já com outro na fila. {nextState}, {next}");
        nextState = next.GetEnumerator();
    }

    public void ChangeState(IEnumerable<TPlayerStateHistory> next, string name, TAttackType attack, bool isBreaker = false)
    {
        this.method = name;
        this.attack = attack;
        this.isBreaker = isBreaker;

        if (nextState != null) this.Break(true, $"Tentando mudar de estado já com outro na fila. {nextState}, {next}");
        nextState = next.GetEnumerator();
    }

    /// <summary>
    /// Drops any queued change, so the next Update keeps the current state instead of switching.
    /// </summary>
    public void ForceCleanState()
    {
        nextState = null;
    }

    /// <summary>
    /// Avança o estado atual da máquina.
    /// </summary>
    public void Advance() 
    { 
        // MoveNext returns true while the coroutine still yields, so isRunning is true while the
        // state is still running.
        isRunning = currentState.MoveNext();
    }

    /// <summary>
    /// Atualiza a máquina de estados.
    /// </summary>
    public void Update()
    {
        // Only a queued change advances the coroutine; a state with no queued change keeps
        // repeating its last yielded value.
        if (nextState != null) // Se tem mudança de estado na fila, executa a máquina de estados atual e muda para a próxima.
        {
            currentState = nextState;
            Advance();
            nextState = null;
        }
        else // Se não tem mudança, ou seja, a máquina acabou de forma inesperada. 
        {
            // Becomes true once the last MoveNext returned false, meaning the coroutine ran out
            // without queueing a next state.
            EndedUnexpectedly = !isRunning; // Só dá true se de fato a máquina não conclui de forma causada.
        }

        // After a finished coroutine this is its last yielded value, which is pushed again on
        // every frame.
        TPlayerStateHistory stateHistory = currentState.Current; // Pega o estado atual
        history.Push(stateHistory); // Adiciona ao histórico da máquina.

        if (EnableLog) // Se tiver a opção de log ligada, mostra o estado atual.
        {
            this.Log($"{Name}: {stateHistory}");
        }
    }

    /// <summary>
    /// Queues a fresh run of the initialization coroutine and switches to it at once.
    /// </summary>
    public void Ressurect()
    {
        nextState = InitializationCallback().GetEnumerator();
        Update();
        // Update does not clear the flag on the change path, so it is reset here after the
        // restart.
        EndedUnexpectedly = false;
    }

    /// <summary>
    /// Obtém o histórico recente dela.
    /// </summary>
    /// <param name="numberOfEntries">Número de entradas que será pego.</param>
    /// <returns>String contendo o histórico recente da máquina de estados.</returns>
    public string GetRecentHistory(int numberOfEntries = 5)
    {
        // Clamps the count, e.g. asking for 5 with 3 entries returns 3 lines, newest first.
        if (numberOfEntries > history.Count) numberOfEntries = history.Count;

        StringBuilder results = new StringBuilder();
        var tempArray = new TPlayerStateHistory[numberOfEntries];

        for (int i = 0; i < numberOfEntries; i++)
        {
            // Entries are popped newest first and kept so the stack can be rebuilt.
            tempArray[i] = history.Pop();
            results.AppendLine(tempArray[i].ToString());
        }

        // Pushes back in reverse so the oldest popped entry goes in first and the original order
        // is restored.
        for (int i = numberOfEntries - 1; i >= 0; i--) history.Push(tempArray[i]);

        return results.ToString();
    }
}
