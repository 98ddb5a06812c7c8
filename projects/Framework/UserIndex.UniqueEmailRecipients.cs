using System;
using System.Collections.Generic;
using System.Linq;

namespace ALNEVIO.RSProduction.Framework
{
    public partial class UserIndex
    {
        /// <summary>
        /// Counts distinct addresses across all test programs; a program with no Recipient adds
        /// nothing, so zero programs or no recipients gives 0.
        /// </summary>
        public int UniqueEmailRecipients()
        {
            try
            {
                // Distinct uses default object equality, so addresses match only when Equals
                // treats them alike.
                var recipientList = new List<object>();

                foreach (dynamic testProgram in environment.Model.GetItems(new Guid("d4c42182-871e-4e17-8a1b-f8036ae3ee25"), true))
                {
                    // for testprogram with eMailLink
                    if (testProgram.Recipient != null)
                        // loop in the list of email reciepients/linkgroups
                        foreach (var recipient in testProgram.Recipient.GetEmailAddresses())
                            // add to a list
                            recipientList.Add(recipient);
                }

                // count the total number of unique emails
                return recipientList.Distinct().Count();
            }
            catch (Exception)
            {
                // Any exception, including a dynamic binding failure, makes the whole count 0
                // rather than a partial total.
                return 0;
            }
        }
    }
}
