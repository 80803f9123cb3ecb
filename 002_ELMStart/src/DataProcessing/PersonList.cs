 using System;
 using System.Collections.Generic;
 using System.Linq;
 using ELMStart.Model;

namespace ELMStart.DataProcessing
{
    /// <summary>
    /// Personlist class
    /// </summary>
    public class PersonList 
    {
        /// <summary>
        /// Holds at most one entry per Pid as long as entries are added only through AddPerson.
        /// </summary>
        private List<Person> personList;

        /// <summary>
        /// Initializes a new instance of the <see cref="PersonList"/> class.
        /// </summary>
        public PersonList() 
        {
            this.personList = new List<Person>();
        }

        /// <summary>
        /// Gets the person.
        /// </summary>
        /// <param name="pid">The pid.</param>
        /// <returns>person data</returns>
        private Person _getPerson(string pid)
        {
            // Returns null when no entry has the given Pid; callers rely on that to skip silently.
            return this.personList.Where(c => c.Pid == pid).FirstOrDefault();
        }

        /// <summary>
        /// Gets the people.
        /// </summary>
        /// <returns>list of person</returns>
        public List<Person> GetPeople()
        {
            // The live list is returned, so changes by the caller act directly on this collection.
            return personList;
        }

        /// <summary>
        /// Removes all people.
        /// </summary>
        public void RemoveAllPeople()
        {
            this.personList.Clear();
        }

        /// <summary>
        /// Adds the person.
        /// </summary>
        /// <param name="person">The person.</param>
        public void AddPerson(Person person)
        {
            // A null person is ignored rather than raising an error.
            if (person == null)
            {
                return;
            }

            Person p = this._getPerson(person.Pid);
            if (p == null)
            {
                this.personList.Add(person);
            }
            else
            {
                // Replacing an existing Pid keeps the previous selection flag, so reloading a
                // person's data does not drop or add them to the submission; the new entry goes to
                // the end of the list.
                person.Elm = p.Elm;
                this.personList.Remove(p);
                this.personList.Add(person);
            }
        }

        /// <summary>
        /// Removes the person.
        /// </summary>
        /// <param name="pid">The pid.</param>
        public void RemovePerson(string pid)
        {
            Person p = this._getPerson(pid);
            // Removing an unknown Pid passes null to List.Remove, which then finds nothing and
            // leaves the list unchanged.
            this.personList.Remove(p);
        }

        /// <summary>
        /// Gets the person by pid.
        /// </summary>
        /// <param name="pid">The pid.</param>
        /// <returns>the person with given pid</returns>
        public Person GetPersonByPid(string pid)
        {
            return this._getPerson(pid);
        }

        /// <summary>
        /// Sets the name.
        /// </summary>
        /// <param name="pid">The pid.</param>
        /// <param name="name">The name.</param>
        public void SetName(string pid, string name)
        {
            Person p = this._getPerson(pid);
            if (p == null)
            {
                return;
            }
            p.Name = name;
        }

        /// <summary>
        /// Sets the entry.
        /// </summary>
        /// <param name="pid">The pid.</param>
        /// <param name="entry">The entry.</param>
        public void SetEntry(string pid, DateTime entry)
        {
            Person p = this._getPerson(pid);
            if (p == null)
            {
                return;
            }
            p.Entry = entry;
        }

        /// <summary>
        /// Sets the exit.
        /// </summary>
        /// <param name="pid">The pid.</param>
        /// <param name="exit">The exit.</param>
        public void SetExit(string pid, DateTime exit)
        {
            Person p = this._getPerson(pid);
            if (p == null)
            {
                return;
            }
            p.Exit = exit;
        }

        /// <summary>
        /// Sets the message.
        /// </summary>
        /// <param name="pid">The pid.</param>
        /// <param name="message">The message.</param>
        public void SetMessage(string pid, string message)
        {
            Person p = this._getPerson(pid);
            if (p == null)
            {
                return;
            }
            p.Message = message;
        }

        /// <summary>
        /// Changes the person.
        /// </summary>
        /// <param name="pid">The pid number.</param>
        /// <param name="person">The person.</param>
        public void ChangePerson(string pid, Person person)
        {
            if (person == null)
            {
                return;
            }

            Person p = this._getPerson(pid);
            if (p != null)
            {
                // The Pid itself can change here, so the entry may afterwards be found under a
                // different key; a Pid already in use would then appear twice.
                p.Pid = person.Pid;
                p.SetState(person.State);
                p.Elm = person.Elm;
                p.FirstName = person.FirstName;
                p.Name = person.Name;
                p.Entry = person.Entry;
                p.Exit = person.Exit;
                p.Message = person.Message;
            }
        }

        /// <summary>
        /// Determines whether the specified pid is select.
        /// </summary>
        /// <param name="pid">The pid.</param>
        /// <returns>
        ///   <c>true</c> if the specified pid is select; otherwise, <c>false</c>.
        /// </returns>
        public bool IsSelect(string pid)
        {
            Person p = this._getPerson(pid);
            // An unknown Pid counts as not selected.
            return p != null && p.Elm;
        }

        /// <summary>
        /// Determines whether [has selected people].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [has selected people]; otherwise, <c>false</c>.
        /// </returns>
        public bool HasSelectedPeople()
        {
            for (int i = 0; i < this.personList.Count; i++)
            {
                if (this.personList[i].Elm)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Determines whether this instance has errors.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance has errors; otherwise, <c>false</c>.
        /// </returns>
        public bool HasErrors()
        {
            for (int i = 0; i < this.personList.Count; i++)
            {
                var p = this.personList[i];
                // Only selected people are checked; a selected person is an error unless the state
                // is Ready, Valid or Invalid, so Invalid alone does not count here.
                if (p.Elm && p.State != Person.States.Ready
                        && p.State != Person.States.Valid
                        && p.State != Person.States.Invalid)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
