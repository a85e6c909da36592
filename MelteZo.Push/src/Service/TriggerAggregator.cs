using MelteZo.Push.Model;
using MelteZo.Push.State;

namespace MelteZo.Push.Service;

public class TriggerAggregator
{
    private readonly IStateProvider _stateProvider;

    public TriggerAggregator(IStateProvider stateProvider)
    {
        _stateProvider = stateProvider;
    }

    /// <summary>
    /// Gets a MonthlyLoginCount object, with the current login count and the starting date of the current login month.
    /// Updates the state, if needed, to be ready to send the next trigger.
    /// </summary>
    /// <param name="currentLoginDate">Date of the current login.</param>
    /// <returns></returns>
    public MonthlyLoginCount GetUpdatedMonthlyLogins(DateTime currentLoginDate)
    {
        // Each call reads, updates one section and writes back the full state, so other sections
        // are carried over by the with copy.
        var currentState = _stateProvider.GetState() ?? new PushRelatedState();

        var currentMonthlyLoginState = currentState.MonthlyLoginState ?? new MonthlyLoginState(default(DateTime), 0);

        MonthlyLoginState newMonthlyLoginState;

        // First login is registered
        if (currentMonthlyLoginState.CurrentStartDate == default(DateTime))
        {
            newMonthlyLoginState = new MonthlyLoginState(currentLoginDate, 1);
        }
        else if (currentLoginDate < currentMonthlyLoginState.CurrentStartDate)
        {
            newMonthlyLoginState = new MonthlyLoginState(default(DateTime), 0);
        }
        // Current date is in the month period of the current month login.
        else if (currentLoginDate < currentMonthlyLoginState.CurrentStartDate.AddMonths(1))
        {
            newMonthlyLoginState = new MonthlyLoginState(currentMonthlyLoginState.CurrentStartDate, currentMonthlyLoginState.NumberOfMonthlyLogins + 1);
        }
        // check month period for next month login.
        else
        {
            newMonthlyLoginState = new MonthlyLoginState(currentLoginDate, 1);
        }

        // update state
        var newState = currentState with
        {
            MonthlyLoginState = newMonthlyLoginState
        };
        _stateProvider.SetState(newState);

        return new MonthlyLoginCount(newMonthlyLoginState.CurrentStartDate, newMonthlyLoginState.NumberOfMonthlyLogins);
    }

    /// <summary>
    /// Obtiene si el usuario es usuario diario o no.
    /// El usuario es diario si al menos ha entrado 1 dia durante 15 dias consecutivos.
    /// </summary>
    /// <param name="currentLoginDate">Fecha del login.</param>
    /// <returns>DailyUsers.</returns>
    public DailyUsers GetUpdatedIsDailyUsers(DateTime currentLoginDate)
    {
        var currentState = _stateProvider.GetState() ?? new PushRelatedState();

        var currentDailyUserState = currentState.DailyUserState ?? new DailyUserState(default(DateTime), false);

        var newDailyUserState = currentDailyUserState;

        // First login is registered.
        if (currentDailyUserState.LastInteraction == default(DateTime))
        {
            newDailyUserState = new DailyUserState(currentLoginDate, true);
        }
        // Ultimo login es posterior al login actual.
        else if (currentLoginDate < currentDailyUserState.LastInteraction)
        {
            newDailyUserState = new DailyUserState(default(DateTime), false);
        }
        else
        {
            // Whole days elapsed, so 23 hours counts as zero days.
            int daysDifference = (currentLoginDate - currentDailyUserState.LastInteraction).Days;

            // Es el mismo dia del ultimo interaccion.
            if (daysDifference == 0)
            {
                newDailyUserState = new DailyUserState(currentLoginDate, currentDailyUserState.IsDailyUser);
            }
            // El dia siguiente del ultimo login.
            else if (daysDifference == 1)
            {
                newDailyUserState = new DailyUserState(currentLoginDate, true);
            }
            // Entre 1 dia y 15 dias, displea igual hasta cambiar a false.
            else if (daysDifference > 1 && daysDifference <= 15)
            {
                newDailyUserState = new DailyUserState(currentLoginDate, currentDailyUserState.IsDailyUser);
            }
            // Mas de 15 deja de ser usuario diario.
            else if (daysDifference > 15)
            {
                newDailyUserState = new DailyUserState(currentLoginDate, false);
            }
        }

        // Actualiza el estado.
        var newState = currentState with
        {
            DailyUserState = newDailyUserState
        };
        _stateProvider.SetState(newState);

        return new DailyUsers(newDailyUserState.IsDailyUser, currentLoginDate);
    }

    /// <summary>
    /// Obtiene si se debe registrar para push o no.
    /// Se debe registrar si no está registrado y ha pasado un día desde la última entrada en la app.
    /// Al registrar se retorna solo si se necesita actualizar el estado en el servidor (escenariosdistintos).
    /// </summary>
    /// <param name="currentOpenApp">Fecha de entrada a la app.</param>
    /// <returns>PushRegistration.</returns>
    public PushRegistration GetUpdatedPushRegistration(DateTime currentOpenApp)
    {
        var currentState = _stateProvider.GetState() ?? new PushRelatedState();

        var currentPushRegistrationState = currentState.PushRegistrationState ?? new PushRegistrationState(default(DateTime), false);

        // With an unset last open, the difference is huge, so only the else branch applies.
        int daysDifference = (currentOpenApp - currentPushRegistrationState.CurrentLastOpenApp).Days;
        bool needToUpdate = false;

        var newLastOpenApp = currentPushRegistrationState.CurrentLastOpenApp;

        // Registro para la push si cumple: no registrado y ha entrado en la app un día después de la última entrada.
        if (currentOpenApp < currentPushRegistrationState.CurrentLastOpenApp)
        {
            newLastOpenApp = DateTime.MinValue;
            needToUpdate = false;
        }
        else if (!_stateProvider.IsRegistered && daysDifference == 1)
        {
            needToUpdate = true;
            newLastOpenApp = currentOpenApp;
        }
        // en caso de que ya estuviese registrada, mantiene el flag a false, es decir no necesita conectarse al servidor it is fine.
        else
        {
            newLastOpenApp = currentOpenApp;
        }

        var newPushRegistrationState = new PushRegistrationState(newLastOpenApp, needToUpdate);

        // Actualiza el estado.
        var newState = currentState with
        {
            PushRegistrationState = newPushRegistrationState
        };
        _stateProvider.SetState(newState);

        return new PushRegistration(newLastOpenApp, needToUpdate);
    }
}
